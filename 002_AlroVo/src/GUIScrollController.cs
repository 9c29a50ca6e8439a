/*
 * Scrolls a set of GameObjects up and down by touch drags that start inside a world-space
 * rectangle. Start subscribes to the InteractionController touch events, and OnDestroy
 * unsubscribes from them. A touch that begins inside _scrollStartArea arms scrolling. Once the
 * finger has moved more than _scrollStartThreshold pixels, the drag becomes a scroll and any held
 * GUI buttons are released. From then on, each move shifts every object by the vertical touch
 * delta times the multiplier, clamped so _currentScrollPosition stays between the bottom and top
 * bounds. Changing the bounds, or calling ResetScrollPosition, moves the objects back so the
 * position equals the bottom bound.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class GUIScrollController : MonoBehaviour {

	[SerializeField] private GameObject[] _objectsToScroll;
	/// <summary>
	/// Compared against the touch point converted to world coordinates by _camera, not against
	/// screen pixels; the comparisons are strict, so a touch exactly on an edge does not arm
	/// scrolling.
	/// </summary>
	[SerializeField] private Rect _scrollStartArea;

	/// <summary>
	/// Measured in screen pixels between the touch-down point and the current touch point; Start
	/// sets it to 25, replacing the inspector value.
	/// </summary>
	[SerializeField] private float _scrollStartThreshold;

	[SerializeField] private float _scrollBoundsTop;
	[SerializeField] private float _scrollBoundsBottom;

	/// <summary>
	/// Start sets this to 1.5, replacing the inspector value.
	/// </summary>
	[SerializeField] private float _scrollSpeedMultiplier = 1f;

	public Rect ScrollStartArea {
		get { return _scrollStartArea; }
		set { _scrollStartArea = value; }
	}

	public float ScrollBoundsTop {
		get { return _scrollBoundsTop; }
		set { 
			_scrollBoundsTop = value;
			// Changing a bound shifts the objects so the scroll position lands back on the bottom
			// bound.
			ResetScrollPosition();
		}
	}

	public float ScrollBoundsBottom {
		get { return _scrollBoundsBottom; }
		set { 
			_scrollBoundsBottom = value; 
			ResetScrollPosition();
		}
	}

	private Vector2 _scrollStartPosition;
	/// <summary>
	/// Total vertical offset applied since the objects sat at the bottom bound; it always stays
	/// between the two bounds.
	/// </summary>
	private float _currentScrollPosition;
	
	[SerializeField] private Camera _camera;
	private bool _canStartScrolling;
	private bool _isScrolling;
	private List<GameObject> _scrollObjects;
	
	void Start()
	{
		_scrollStartThreshold = 25f;
		_scrollSpeedMultiplier = 1.5f;
		if (_camera == null) {
			_camera = CameraManager.MainCamera;
		}
		
		_canStartScrolling = false;
		_isScrolling = false;

		// The objects' starting placement counts as the bottom of the scroll range.
		_currentScrollPosition = _scrollBoundsBottom;

		InteractionController.Instance.ScreenTouchBeganEvent += TouchBeganEvent;
		InteractionController.Instance.ScreenTouchMovedEvent += TouchMovedEvent;
		InteractionController.Instance.ScreenTouchEndedEvent += TouchEndedEvent;

		// The inspector objects are placed ahead of any added through AddObjectToScroll before Start.
		if (_scrollObjects == null) {
			_scrollObjects = new List<GameObject>(_objectsToScroll);
		} else {
			_scrollObjects.InsertRange(0, _objectsToScroll);
		}
	}

	void OnDestroy()
	{
		InteractionController.Instance.ScreenTouchBeganEvent -= TouchBeganEvent;
		InteractionController.Instance.ScreenTouchMovedEvent -= TouchMovedEvent;
		InteractionController.Instance.ScreenTouchEndedEvent -= TouchEndedEvent;
	}

	public void SetBounds(float top, float bottom) {
		_scrollBoundsTop = top;
		_scrollBoundsBottom = bottom;
		ResetScrollPosition();
	}

	public void ResetScrollPosition() {
		if(_scrollObjects != null) {
			// Example: with bottom 0 and current 3, scrollback is -3, which moves every object
			// down 3 units back to the bottom position.
			float scrollback = _scrollBoundsBottom - _currentScrollPosition;
			foreach(GameObject item in _scrollObjects) {
				item.transform.position += new Vector3(0f, scrollback, 0f);
			}
		}
		_currentScrollPosition = _scrollBoundsBottom;
	}
	
	private void TouchBeganEvent(InteractionController.ICTouch touch)
	{
		// If Start has not run and nothing has been added, touches are ignored.
		if(_scrollObjects != null) { 
			Vector3 worldPosition = _camera.ScreenToWorldPoint(touch.position);
			if(worldPosition.x > _scrollStartArea.xMin && 
			   worldPosition.x < _scrollStartArea.xMax &&
			   worldPosition.y > _scrollStartArea.yMin && 
			   worldPosition.y < _scrollStartArea.yMax) {
				
				_canStartScrolling = true;
				_scrollStartPosition = touch.position;
			}
		}
	}
	
	private void TouchMovedEvent(InteractionController.ICTouch touch)
	{
		if(_scrollObjects != null) {			
			// Example: with a threshold of 25, a finger 30 pixels from its start point turns the
			// drag into a scroll; ReleaseButtons stops the same touch from also counting as a
			// button press.
			if(_canStartScrolling && !_isScrolling && Vector2.Distance(_scrollStartPosition, touch.position) > _scrollStartThreshold) {
				_isScrolling = true;
				GUIController.GetActiveController().ReleaseButtons();
			}
			
			if(_isScrolling) {
				
				float scrollPosition = touch.deltaPosition.y * _scrollSpeedMultiplier;
				
				// Clamp against the top. Example: current 8, top 10 and a step of 5 shrink the
				// step to 2.
				if(_currentScrollPosition + scrollPosition > _scrollBoundsTop) {
					scrollPosition = _scrollBoundsTop - _currentScrollPosition;
				}
				
				// The bottom clamp runs after the top clamp, so if the bounds were ever inverted,
				// the bottom bound would win.
				if(_currentScrollPosition + scrollPosition < _scrollBoundsBottom) {
					scrollPosition = _scrollBoundsBottom - _currentScrollPosition;
				}
				
				_currentScrollPosition += scrollPosition;		
				
				foreach(GameObject item in _scrollObjects) {
					item.transform.localPosition += new Vector3(0f, scrollPosition, 0f);
				}
			}
		}
	}
	
	private void TouchEndedEvent(InteractionController.ICTouch touch)
	{
		// Resetting both flags means the next drag has to start inside the start area again.
		_isScrolling = false;
		_canStartScrolling = false;
	}

	public void AddObjectToScroll(GameObject item) {
		if(_scrollObjects == null) {
			_scrollObjects = new List<GameObject>();
		}
		_scrollObjects.Add(item);
	}
	
	public void RemoveObjectToScroll(GameObject item) {
		if(_scrollObjects != null) {
			_scrollObjects.Remove(item);
		}
	}

	public void RemoveAllObjectsToScroll() {
		if(_scrollObjects != null) {
			_scrollObjects.Clear();
		}
	}
	
	public IEnumerable<GameObject> GetObjectsToScroll() {
		// Returns the live list itself, or null if neither Start nor AddObjectToScroll has run.
		return _scrollObjects;
	}
}
