/*
 * A shop item row that holds a name, description and cost and shows the name on its text mesh.
 */
using UnityEngine;

public class IAPItemController : IAPScrollRowController
{
	public ItemData Data
	{
		get
		{
			return _data;
		}
		set
		{
			// Setting Data updates the label at once, so _textMesh must already be assigned.
			_data = value;
			_textMesh.text = _data.Name;
		}
	}

	public class ItemData
	{
		public string Name;
		public string Description;
		public int Cost;

		public ItemData()
		{
		}

		public ItemData(string name, string description, int cost)
		{
			Name = name;
			Description = description;
			Cost = cost;
		}
	}

	[SerializeField]
	private TextMesh _textMesh;

	private ItemData _data;
}
