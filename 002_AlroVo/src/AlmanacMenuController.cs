/*
 * Drives an almanac screen that lists enemy, tower and hero icons in a scrollable two-column grid
 * and shows a detail panel for a chosen icon. Category buttons swap which icon array is current
 * and lay it out. Picking an icon fills the panel and records its index so the arrow buttons can
 * step through its neighbours; the pick can come from a button release or from a tap that ends
 * without scrolling. Touch events from InteractionController are subscribed in Start and removed
 * in OnDestroy, and they share the scroll flags and the scroll position that ShowCurrentIcons
 * resets. The Back button raises AlmanacClosedEvent and then destroys the menu.
 */
using System;
using UnityEngine;
using System.Linq;


public class AlmanacMenuController : IButtonListener
{
    [SerializeField]
    private Camera _scrollCamera;

    [SerializeField]
    private GameObject _photo;

    [SerializeField]
    private tk2dAnimatedSprite _photoAnimation;

	[SerializeField]
	private TextMesh _nameText;
	
	[SerializeField]
	private TextMesh _nameTextShadow;

	[SerializeField]
	private WrappedTextMesh _descriptionText;
	
	[SerializeField]
	private WrappedTextMesh _descriptionTextShadow;
	
	[SerializeField]
	private GameObject[] _enemyIcons;
	
	[SerializeField]
	private GameObject[] _towerIcons;
	
	[SerializeField]
	private GameObject[] _heroIcons;
	
	/// <summary>
	/// Scales the vertical touch delta of each move event, so a value of 2 makes the icons travel
	/// twice as far as the finger.
	/// </summary>
	[SerializeField]
	private float _scrollSpeedMultiplier = 1f;
	
	/// <summary>
	/// Area in world units where a touch may begin a scroll. TouchBeganEvent shifts only its x by
	/// the main camera's x and uses the y range as it is.
	/// </summary>
	[SerializeField]   
	private Rect _scrollArea;
	
	/// <summary>
	/// Minimum screen distance a touch must travel from its start before scrolling begins. Start
	/// overwrites the inspector value with 15.
	/// </summary>
	[SerializeField]
	private float _scrollStartThreshold;
	   
	/// <summary>
	/// Index into _currentIcons of the entry shown in the info panel, or -1 after a search that
	/// found nothing.
	/// </summary>
	private int _currentIndex = -1;
	
    private GameObject[] _currentIcons;
    private float _scrollBoundsTop;
    private float _scrollBoundsBottom;
    /// <summary>
    /// Running scroll offset, kept between _scrollBoundsBottom and _scrollBoundsTop. It starts at
    /// the bottom bound after each layout.
    /// </summary>
    private float _currentScrollPosition;
    private Vector2 _scrollStartPosition;
    private Camera _camera;
    /// <summary>
    /// Set when a touch begins inside the scroll area; actual scrolling waits until the threshold
    /// is crossed.
    /// </summary>
    private bool _canStartScrolling;
    private bool _isScrolling;
    /// <summary>
    /// Instance of the selected entry's prefab, parented under _photo and replaced on every info
    /// change.
    /// </summary>
    private GameObject _photoGameObject;

	private event Action _almanacClosedEvent;
	/// <summary>
	/// Exposes the private event through explicit accessors. It is raised once, just before the
	/// menu destroys itself.
	/// </summary>
	public event Action AlmanacClosedEvent
	{
		add
		{
			_almanacClosedEvent += value;
		}
		remove
		{
			_almanacClosedEvent -= value;
		}
	}

    /// <summary>
    /// Category buttons act on press rather than on release. Each one hides the info panel, pushes
    /// every icon away and lays out the chosen set.
    /// </summary>
    public override void ButtonPressed (GUIButton button)
	{
		string name = button.name;
			
		if(name.Contains("EnemiesButton"))
		{
			HideInfo();
			HideAllIcons();
			ShowEnemyIcons();
		}
		else if(name.Contains("TowersButton"))
		{
			HideInfo();
			HideAllIcons();
			ShowTowerIcons();
		}
		else if(name.Contains("HerosButton"))
		{
			HideInfo();
			HideAllIcons();
			ShowHeroIcons();
		}
	}

    public override void ButtonUnpressed(GUIButton button)
	{	
		string name = button.name;
		
		// Closes the menu
		if(name.Contains("BackButton"))
		{
			if(_almanacClosedEvent != null)
			{
				_almanacClosedEvent();
			}
		
			// The event is raised first so listeners run while the menu still exists.
			GameObject.Destroy(gameObject);
		}
		// Shows the tower info
		else if(name.Contains("Info"))
		{
			HideAllIcons();
            ShowInfoForTower(button.GetComponent<AlmanacInfo>());
			// HideAllIcons does not change _currentIcons, so the index search still covers the set
			// the icon came from.
			FindCurrentIndex(button.GetComponent<AlmanacInfo>());
		}
		else if(name.Contains("LeftArrowButton"))
		{
			ShowInfoForPreviousTower();
		}
		else if(name.Contains("RightArrowButton"))
		{
			ShowInfoForNextTower();
		}
	}

    private void Start()
    {
        _scrollStartThreshold = 15f;
        _camera = CameraManager.MainCamera;
        _canStartScrolling = false;
        _isScrolling = false;

        // Handlers added here are removed in OnDestroy, so InteractionController keeps no handler
        // for a destroyed menu.
        InteractionController.Instance.ScreenTouchBeganEvent += TouchBeganEvent;
        InteractionController.Instance.ScreenTouchMovedEvent += TouchMovedEvent;
        InteractionController.Instance.ScreenTouchEndedEvent += TouchEndedEvent;
		
		// The menu opens on the enemy set.
		HideAllIcons();
        ShowEnemyIcons();

    }

    private void OnDestroy()
    {
        InteractionController.Instance.ScreenTouchBeganEvent -= TouchBeganEvent;
        InteractionController.Instance.ScreenTouchMovedEvent -= TouchMovedEvent;
        InteractionController.Instance.ScreenTouchEndedEvent -= TouchEndedEvent;
		
    }

    /// <summary>
    /// Moves every icon in all three arrays 100 units back along local z from wherever it is,
    /// taking them out of the visible layout. ShowCurrentIcons then gives the active set absolute
    /// positions.
    /// </summary>
    private void HideAllIcons()
    {
        foreach (GameObject currentGameObject in _enemyIcons)
        {
            currentGameObject.transform.localPosition += new Vector3(0f, 0f, -100f);
        }
        foreach (GameObject currentGameObject in _towerIcons)
        {
            currentGameObject.transform.localPosition += new Vector3(0f, 0f, -100f);
        }
        foreach (GameObject currentGameObject in _heroIcons)
        {
            currentGameObject.transform.localPosition += new Vector3(0f, 0f, -100f);
        }
    }

	private void ShowEnemyIcons()
	{
		_currentIcons = _enemyIcons;
		ShowCurrentIcons();
	}
	
	private void ShowTowerIcons()
	{
		_currentIcons = _towerIcons;
		ShowCurrentIcons();
	}
	
	private void ShowHeroIcons()
	{
		_currentIcons = _heroIcons;
		ShowCurrentIcons();
	}

    private void ShowCurrentIcons()
    {
        if (_currentIcons == null)
		{
            return;
		}
		
        for (int i = 0; i < _currentIcons.Length; ++i)
        {
            // Even indices go to x 576 and odd ones to 721, and each pair shares a row 102 units
            // below the last, starting at y -31. For example, index 5 lands at x 721 and y 2 *
            // -102 - 31 = -235.
            float xPosition = ((i % 2 == 0 ? 0f : 1f) * 145f + 576f);
            float yPosition = ((i / 2) * -102f - 31f);
            float zPosition = -0.4f;
            
            _currentIcons[i].transform.localPosition = new Vector3(xPosition, yPosition, zPosition);
        }
        
        _scrollBoundsTop = -31f;
        // Bottom bound uses the 102 row step and subtracts 3 visible rows. With 10 icons: ((9/2)-3) *
        // -102 - 31 = -133. With 6 or fewer icons the bound rises above -31.
        _scrollBoundsBottom = ((_currentIcons.Length - 1) / 2 - 3) * -102 - 31;
        // The start equals the bottom bound, so with 10 icons the grid can be dragged up by at
        // most -31 - (-133) = 102 units.
        _currentScrollPosition = _scrollBoundsBottom;
    }
	
	private void FindCurrentIndex(AlmanacInfo info)
	{
		// Reset first so that an icon missing from the current set leaves the index at -1.
		_currentIndex = -1;
		
		for(int i = 0; i < _currentIcons.Length; i++)
		{
            if (_currentIcons[i].GetComponent<AlmanacInfo>() == info)
			{
				_currentIndex = i;
				break;
			}
		}
	}
	
	private void ShowInfoForTower(AlmanacInfo info)
	{
        if (_photoGameObject != null)
        {
            // DestroyImmediate removes the previous model at once, before the new one is created
            // under the same parent.
            DestroyImmediate(_photoGameObject);
            _photoGameObject = null;
		}

        Vector3 photoPosition = _photo.transform.localPosition;
        // Setting z to -0.5 undoes HideInfo's -100 and brings the panel back into view.
        photoPosition.z = -0.5f;
        _photo.transform.localPosition = photoPosition;
        
        GameObject loadedPrefab = Resources.Load(info.PrefabName) as GameObject;

        // If the prefab fails to load, no model is shown, but the name and description are still
        // updated.
        if (loadedPrefab != null)
        {
            _photoGameObject = UnityEngine.Object.Instantiate(loadedPrefab) as GameObject;
            _photoGameObject.transform.position = _photoAnimation.transform.position;
            // The world position is set first; assigning the parent afterwards keeps that world
            // position.
            _photoGameObject.transform.parent = _photo.transform;
        }
            
		_nameText.text = info.Name;
		_nameTextShadow.text = info.Name;

		_descriptionText.Text = info.Description;
		_descriptionTextShadow.Text = info.Description;
	}
	
	private void ShowInfoForNextTower()
	{
		// Stops at the last icon; there is no wrap-around.
		if(_currentIndex == _currentIcons.Length - 1)
		{
			return;
		}

        // The pre-increment moves the stored index before it is used, so the next arrow press
        // continues from here.
        AlmanacInfo nextInfo = _currentIcons[++_currentIndex].GetComponent<AlmanacInfo>();
		ShowInfoForTower(nextInfo);
	}
	
	private void ShowInfoForPreviousTower()
	{
		// Stops at the first icon.
		if(_currentIndex == 0)
		{
			return;
		}
		
		AlmanacInfo previousInfo = _currentIcons[--_currentIndex].GetComponent<AlmanacInfo>();
		ShowInfoForTower(previousInfo);
	}
	
	// Moves the info portion of the menu off screen
	private void HideInfo()
	{
        Vector3 photoPosition = _photo.transform.localPosition;
        photoPosition.z = -100f;
        _photo.transform.localPosition = photoPosition;
	}

    private void InfoButtonInteract()
    {
        RaycastHit hit;
        // The ray starts at the mouse position, turned into a world point by the scroll camera,
        // and runs along that camera's forward axis. Only colliders whose names contain "Info"
        // open the panel.
        Vector3 worldPosition = _scrollCamera.ScreenToWorldPoint(Input.mousePosition);

        if (Physics.Raycast(worldPosition, _scrollCamera.transform.forward, out hit))
        {
            if (hit.collider.name.Contains("Info"))
            {
                HideAllIcons();
                ShowInfoForTower(hit.collider.gameObject.GetComponent<AlmanacInfo>());
                FindCurrentIndex(hit.collider.gameObject.GetComponent<AlmanacInfo>());
            }
        }
    }
	
    private void TouchBeganEvent(InteractionController.ICTouch touch)
    {
        Vector3 touchPositionInWorld = _camera.ScreenToWorldPoint(touch.position);

        Rect areaInWorld = _scrollArea;
        // Only x follows the camera, so the area tracks horizontal camera movement.
        areaInWorld.x += _camera.transform.position.x;

        // The bounds are strict, so a touch exactly on an edge does not arm scrolling.
        if (touchPositionInWorld.x > areaInWorld.xMin && touchPositionInWorld.x < areaInWorld.xMax 
            && touchPositionInWorld.y > areaInWorld.yMin && touchPositionInWorld.y < areaInWorld.yMax)
        {
            _canStartScrolling = true;
            _scrollStartPosition = touch.position;
        }
    }

    private void TouchMovedEvent(InteractionController.ICTouch touch)
    {
        // See if we can start scrolling
        if (_canStartScrolling && !_isScrolling && Vector2.Distance(_scrollStartPosition, touch.position) > _scrollStartThreshold)
        {
            // Once set, this stays true until the touch ends.
            _isScrolling = true;

            // Release any buttons held by this touch
            GetComponent<GUIController>().ReleaseButtons();
        }

        // We're Scrolling
        if (_isScrolling)
        {
            float scrollDelta = touch.deltaPosition.y * _scrollSpeedMultiplier;

            // Clamps the offset to the top bound. Example with bounds -133 and -31, position -133
            // and delta 150: -133 + 150 = 17 exceeds -31, so the delta becomes 102 and the
            // position lands on -31.
            if (_currentScrollPosition + scrollDelta > _scrollBoundsTop)
            {
                scrollDelta = _scrollBoundsTop - _currentScrollPosition;
            }

            // This check runs after the top clamp, so when the bottom bound lies above the top
            // one, the bottom bound wins.
            if (_currentScrollPosition + scrollDelta < _scrollBoundsBottom)
            {
                scrollDelta = _scrollBoundsBottom - _currentScrollPosition;
            }

            _currentScrollPosition += scrollDelta;

            // Every icon shifts by the same clamped delta, which keeps the grid's shape.
            foreach (GameObject currentGameObject in _currentIcons)
            {
                Vector3 localPosition = currentGameObject.transform.localPosition;
                localPosition.y += scrollDelta;
                currentGameObject.transform.localPosition = localPosition;
            }
        }
    }

    private void TouchEndedEvent(InteractionController.ICTouch touch)
    {
        if (!_isScrolling)
        {
            // A touch that never crossed the threshold counts as a tap and is tested against the
            // Info colliders.
            InfoButtonInteract();
        }

		// Both flags reset at the end of every touch, so each touch must begin inside the area
		// again to scroll.
		_isScrolling = false;
        _canStartScrolling = false;
    }
}
