/*
 * Runs the in-app purchase shop screen as a vertically scrolling list of category rows, each
 * followed by its item rows while it is expanded. Start reads the item JSON into category objects,
 * flattens them into _scrollRows and lays them out, and Update lays them out again every frame
 * from _currentScrollPosition. Touch moves scroll the list. A touch end raycasts to find which
 * button, category or item was tapped, and taps that end a drag are ignored. Opening a category
 * closes the others and rebuilds the row list.
 */
using UnityEngine;
using System.Collections;

public class IAPMenuController : MonoBehaviour
{
	[SerializeField]
	private GameObject _categoryPrefab;

	[SerializeField]
	private GameObject _itemPrefab;

	[SerializeField]
	private float _scrollStartX = 0f;

	[SerializeField]
	private float _scrollStartY = 0f;
	
	[SerializeField]
	private float _scrollStopY = 0f;
	
	[SerializeField]
	private float _scrollMultiplier = 0f;

	[SerializeField]
	private float _minimumDistanceForDrag = 0f;

	[SerializeField]
	private WrappedTextMesh _descriptionText;

	[SerializeField]
	private TextMesh _joulesText;

	[SerializeField]
	private Camera _camera;

	/// <summary>
	/// The flattened display order used by the layout. AssembleScrollView rebuilds it whenever a
	/// category opens or closes.
	/// </summary>
	private IAPScrollRowController[] _scrollRows;
	private IAPCategoryController[] _categoryRows;

	/// <summary>
	/// The y of the top row. It starts at _scrollStartY and is clamped so it never falls below that
	/// value.
	/// </summary>
	private float _currentScrollPosition = 0f;
	private Vector3 _previousDragPosition;
	/// <summary>
	/// Set once a touch moves far enough and cleared on touch end, so releasing a drag does not
	/// count as a tap.
	/// </summary>
	private bool _isDragging = false;

	private IAPItemController.ItemData[][] _data;
	private string[] _categoryNames;

	private void Start()
	{
		_currentScrollPosition = _scrollStartY;
		_isDragging = false;
		
		InteractionController.Instance.ScreenTouchMovedEvent += DragEvent;
		InteractionController.Instance.ScreenTouchEndedEvent += EndedEvent;

		// LoadData fills _categoryRows. If the JSON is missing, _categoryRows stays null and both
		// layout calls below do nothing.
		LoadData();

		if (_data != null && _categoryNames != null)
		{
			_categoryRows = new IAPCategoryController[_data.Length];
			
			for (int dataI = 0; dataI < _data.Length; ++dataI)
			{
				_categoryRows[dataI] = (Instantiate(_categoryPrefab) as GameObject).GetComponent<IAPCategoryController>();
				_categoryRows[dataI].SetName(_categoryNames[dataI]);
				_categoryRows[dataI].CreateItemsFromArray(_data[dataI]);
				_categoryRows[dataI].CategoryIsDisplayed = false;
			}
		}

		AssembleScrollView();
		ArrangeScrollView();

		FortressGameManager.Instance.Joules = 50;
		_joulesText.text = FortressGameManager.Instance.Joules.ToString();

		IAPRequestController.Instance.CurrentUserManager = FortressGameManager.Instance.UserManager;
	}
	
	private void Update()
	{
		ArrangeScrollView();
	}

	private void LoadData()
	{
		// Expects a table whose data array holds categories, each with a name and an itemData
		// array.
		System.Collections.Hashtable database = ReadFromJson.GetIAPData("IAPItemData");
		
		if (database == null)
		{
			Debug.LogWarning("data table is null");
			return;
		}
		
		System.Collections.ArrayList categories = database["data"] as System.Collections.ArrayList;
		
		if (categories == null)
		{
			Debug.LogWarning("category array is null");
			return;
		}

		
		_categoryRows = new IAPCategoryController[categories.Count];

		for (int catI = 0; catI < categories.Count; ++catI)
		{
			System.Collections.Hashtable category = categories[catI] as System.Collections.Hashtable;

			// instantiate prefabs for categories
			_categoryRows[catI] = (Instantiate(_categoryPrefab) as GameObject).GetComponent<IAPCategoryController>();

			// populate category data
			_categoryRows[catI].SetName(category["name"] as string);

			// instantiate prefabs for items
			// populate item data from JSON
			_categoryRows[catI].CreateItemsFromJSONArrayList(category["itemData"] as System.Collections.ArrayList);
		}
	}

	private void AssembleScrollView()
	{
		if (_categoryRows == null)
		{
			return;
		}

		System.Collections.Generic.List<IAPScrollRowController> scrollRows = new System.Collections.Generic.List<IAPScrollRowController>();
		
		foreach (IAPCategoryController cat in _categoryRows)
		{
			scrollRows.Add(cat);

			if (cat.CategoryIsDisplayed)
			{
				foreach (IAPItemController item in cat.Items)
				{
					scrollRows.Add(item);
				}
			}
		}

		_scrollRows = scrollRows.ToArray();
	}
	
	
	/// <summary>
	/// Stacks rows downward from the scroll position at z 2, each one Height below the last. For
	/// example, a scroll position of 5 with heights 1.5 and 1 puts the rows at 5, 3.5 and 2.5.
	/// </summary>
	private void ArrangeScrollView()
	{
		if (_scrollRows == null)
		{
			return;
		}

		// The correction reads positions from the previous layout, so an overshoot from the last
		// pass is undone on this one.
		FixScrollTooFar();

		float currentY = _currentScrollPosition;
		
		foreach (IAPScrollRowController row in _scrollRows)
		{
			row.transform.position = new Vector3(_scrollStartX, 
                currentY,
				2f);
			currentY -= row.Height;
		}

	}

	/// <summary>
	/// Keeps the list from scrolling past either end. If the last row's bottom edge is above
	/// _scrollStopY, the scroll position drops by the gap. For example, with stop -10, a last row
	/// at -4 with height 2 has its bottom at -6, so the list is pulled down by 4. After that, a
	/// position below _scrollStartY is raised back to it, which keeps a short list pinned to the
	/// top.
	/// </summary>
	void FixScrollTooFar()
	{
		int lastIndex = _scrollRows.Length - 1;

		if (_scrollRows[lastIndex].transform.position.y - _scrollRows[lastIndex].Height > _scrollStopY)
		{
			float dif = _scrollRows[lastIndex].transform.position.y - _scrollRows[lastIndex].Height - _scrollStopY;
			_currentScrollPosition -= dif;
		}

		if (_currentScrollPosition < _scrollStartY)
		{
			_currentScrollPosition = _scrollStartY;
		}
	}

	private void DragEvent(InteractionController.ICTouch touch)
	{
		// Small movements are ignored until a drag starts; after that, every move scrolls.
		if (!_isDragging && Vector2.Distance(Vector2.zero, touch.deltaPosition) < _minimumDistanceForDrag)
		{
			return ;
		}

		_isDragging = true;

		Vector3 worldTouch = _camera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 0));
		// Only touches to the right of _scrollStartX and between the stop and start heights scroll
		// the list.
		if (worldTouch.x > _scrollStartX)
		{
			if (worldTouch.y > _scrollStopY)
			{
				if (worldTouch.y < _scrollStartY)
				{
					// The previous touch point is rebuilt from the delta, so the scroll follows
					// the finger's world-space travel, scaled by _scrollMultiplier.
					Vector3 worldPrevious = _camera.ScreenToWorldPoint(new Vector3(touch.position.x - touch.deltaPosition.x, touch.position.y - touch.deltaPosition.y, 0));
					_currentScrollPosition += (worldTouch.y - worldPrevious.y) * _scrollMultiplier;
					ArrangeScrollView();
				}
			}
		}
	}
	
	private void EndedEvent(InteractionController.ICTouch touch)
	{		
		Vector3 touchLocation = _camera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 0));
		
        RaycastHit hit;        
		// Casts from the touch point along +z, and the tag of the collider hit picks the action.
		if (Physics.Raycast(touchLocation, new Vector3(0.0f, 0.0f, 1.0f), out hit, Mathf.Infinity))
        {
			switch (hit.collider.gameObject.tag)
			{
			case "IAPBackButton":
				if (!_isDragging)
				{
					BackButtonPressed();
				}
				break;
				
			case "IAPBuyButton":
				if (!_isDragging)
				{
					BuyButtonPressed();
				}
				break;
				
			case "IAPMoreJoulesButton":
				if (!_isDragging)
				{
					MoreJoulesButtonPressed();
				}
				break;
				
			case "IAPCategory":
				if (!_isDragging)
				{
					CategoryPressed(hit.collider.gameObject);
				}
				break;
				
			case "IAPItem":
				if (!_isDragging)
				{
					ItemPressed(hit.collider.gameObject);
				}
				break;
			}
		}

		// Reset on every touch end, whether or not anything was hit.
		_isDragging = false;
		ArrangeScrollView();
	}

	private void BackButtonPressed()
	{
		Application.LoadLevel("IntroScene");
	}

	private void BuyButtonPressed()
	{
	} 

	private void MoreJoulesButtonPressed()
	{
		// Removing the handler before adding it keeps exactly one subscription, however many times
		// the button is pressed.
		IAPRequestController.Instance.IAPTransactionResponseEvent -= TransactionReturned;
		IAPRequestController.Instance.IAPTransactionResponseEvent += TransactionReturned;
	
		if (IAPRequestController.Instance.IAPIsReady())
		{
			IAPRequestController.Instance.MakePurchase("android.test.purchased");
		}
		else
		{
			// When the store is not ready, the purchase waits until the ready event fires.
			IAPRequestController.Instance.IAPRequestControllerIsReadyEvent -= IAPReady;
			IAPRequestController.Instance.IAPRequestControllerIsReadyEvent += IAPReady;
		}
	}

	private void IAPReady()
	{
		// Unsubscribes first so the deferred purchase runs once per wait.
		IAPRequestController.Instance.IAPRequestControllerIsReadyEvent -= IAPReady;
		IAPRequestController.Instance.MakePurchase("android.test.purchased");
	}

	private void TransactionReturned(IAPRequestController.IAPTransactionResponse response, string productID)
	{
		switch(response)
		{
		case IAPRequestController.IAPTransactionResponse.Completed:
			break;
		case IAPRequestController.IAPTransactionResponse.Restored:
			break;
		case IAPRequestController.IAPTransactionResponse.Failed:
			break;
		case IAPRequestController.IAPTransactionResponse.VerifyFailed:
			break;
		case IAPRequestController.IAPTransactionResponse.VerifySucceeded:
			break;
		default:
			// Only a response outside the listed values is logged.
			Debug.LogError("unknown transaction response");
			break;
		}
	}

	/// <summary>
	/// Toggles the tapped category and closes every other one, so at most one category is open. The
	/// row list is then rebuilt so the opened items join the layout.
	/// </summary>
	private void CategoryPressed(GameObject hit)
	{
		IAPCategoryController category = hit.collider.gameObject.GetComponent<IAPCategoryController>();

		foreach (IAPCategoryController cat in _categoryRows)
		{
			if (cat == category)
			{
				if (category.CategoryIsDisplayed)
				{
					category.CategoryIsDisplayed = false;
					category.HideItems();
				}
				else
				{
					category.CategoryIsDisplayed = true;
					category.ShowItems();
				}
			}
			else
			{
				cat.CategoryIsDisplayed = false;
				cat.HideItems();
			}
		}

		AssembleScrollView();
	}

	private void ItemPressed(GameObject hit)
	{
		// Shows the tapped item's description. The collider hit must sit on the object that
		// carries IAPItemController.
		_descriptionText.Text = hit.collider.gameObject.GetComponent<IAPItemController>().Data.Description;
	}
}
