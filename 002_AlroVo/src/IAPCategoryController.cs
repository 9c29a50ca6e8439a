/*
 * A collapsible shop category row that owns its item rows. It builds the item rows from JSON or
 * from an array, and shows or hides them by moving them to one of two configured x positions; the
 * menu sets their y.
 */
using UnityEngine;
using System.Collections;

public class IAPCategoryController : IAPScrollRowController
{
	public bool CategoryIsDisplayed { get; set; }
	public IAPItemController[] Items { get; private set; }

	[SerializeField]
	private float _showX;

	[SerializeField]
	private float _hideX;

	[SerializeField]
	private GameObject _itemPrefab;

	[SerializeField]
	private TextMesh _textMesh;

	protected override void Awake()
	{
		base.Awake();

		Items = null;
		CategoryIsDisplayed = false;

		HideItems();
	}
	
	public void SetName(string name)
	{
		_textMesh.text = name;
	}

	/// <summary>
	/// Each element must be a Hashtable with name, description and cost keys. Cost must be a boxed
	/// int, because the unboxing cast throws for any other numeric type.
	/// </summary>
	public void CreateItemsFromJSONArrayList(System.Collections.ArrayList itemData)
	{
		IAPItemController.ItemData[] data = new IAPItemController.ItemData[itemData.Count];

		for (int itemI = 0; itemI < itemData.Count; ++itemI)
		{
			System.Collections.Hashtable item = itemData[itemI] as System.Collections.Hashtable;

			data[itemI] = new IAPItemController.ItemData();
			data[itemI].Name = item["name"] as string;
			data[itemI].Description = item["description"] as string;
			data[itemI].Cost = (int)item["cost"];
		}

		CreateItemsFromArray(data);
	}

	public void CreateItemsFromArray(IAPItemController.ItemData[] itemData)
	{
		// Earlier items are destroyed first, so a second call leaves only the new set.
		DestroyItems();

		Items = new IAPItemController[itemData.Length];

		for (int itemI = 0; itemI < itemData.Length; ++itemI)
		{
			Items[itemI] = (Instantiate(_itemPrefab) as GameObject).GetComponent<IAPItemController>();
			Items[itemI].Data = itemData[itemI];
		}

		// New items start hidden until the menu expands this category.
		HideItems();
	}

	private void DestroyItems()
	{
		if (Items == null)
		{
			return ;
		}

		foreach (IAPItemController item in Items)
		{
			Destroy(item.gameObject);
		}

		Items = null;
	}

	public void ShowItems()
	{
		SetItemX(_showX);
	}

	public void HideItems()
	{
		SetItemX(_hideX);
	}

	private void SetItemX(float x)
	{
		// Items is null until items are created, for example during Awake; in that case nothing
		// moves.
		if (Items != null)
		{
			foreach (IAPItemController item in Items)
			{
				Vector3 pos = item.transform.position;
				pos.x = x;
				item.transform.position = pos;
			}
		}
	}
}
