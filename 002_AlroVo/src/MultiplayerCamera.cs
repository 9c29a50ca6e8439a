/*
 * Keeps the camera over the local player's half of a two-player map and lets a two-finger drag pan
 * it sideways between _maxScrollLeft and _maxScrollRight. Start falls back to the CameraManager
 * camera if none is assigned, then a coroutine waits for both map backgrounds, places the camera
 * by player number, and only then subscribes to touch-move events. The Pan coroutines set
 * _isPanning, and TouchesMoved ignores input until they finish. Player 1 starts at the left limit
 * and player 2 at the right.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiplayerCamera : MonoBehaviour 
{
	/* INSPECTOR VARIABLES *****/
	[SerializeField] private GameObject _mainCamera;
	[SerializeField] private GameObject _player1Map;
	[SerializeField] private GameObject _player2Map;
	[SerializeField] private float _maxScrollLeft;
	[SerializeField] private float _maxScrollRight;
	
	/* PRIVATE MEMBER VARIABLES ****/
	private bool _isPanning;
	/// <summary>
	/// Multiplier from drag pixels to camera units. Awake raises it to 1.5, so a 10-pixel drag
	/// moves the camera 15 units.
	/// </summary>
	private float _speedScale = 1f;

	/* ACCESSORS ***************/
	public static MultiplayerCamera Instance { get; private set; }
	
	void Awake()
	{
		Instance = this;
		_speedScale = 1.5f;
	}
	
	void Start() 
	{
		if (_mainCamera == null)
		{
			_mainCamera = CameraManager.MainCamera.gameObject;
		}
		
		StartCoroutine(StartWhenReady());
	}
	
	void OnDestroy()
	{
		Instance = null;
		if (InteractionController.Instance != null)
		{
			InteractionController.Instance.ScreenTouchesMovedEvent -= TouchesMoved;
		}
	}
	
	private IEnumerator StartWhenReady()
	{
		// A GameObject tests false while it is null or destroyed, so this retries Find once per
		// frame until the background exists.
		while (!_player1Map)
		{
			_player1Map = GameObject.Find("BGPlayer1");
			yield return null;
		}
		
		while (!_player2Map)
		{
			_player2Map = GameObject.Find("BGPlayer2");
			yield return null;
		}
		
		// Any player number other than 1 or 2 leaves the camera where it is.
		switch (FortressGameManager.Instance.MyNumber)
		{
			case 1:
			{
				// The camera goes 300 units below the map's y and to z -50, in front of the scene.
				// Both pan coroutines rebuild this same position.
				_mainCamera.transform.position = new Vector3(_maxScrollLeft, _player1Map.transform.position.y - 300f, -50f);
				break;
			}

			case 2:
			{
				_mainCamera.transform.position = new Vector3(_maxScrollRight, _player2Map.transform.position.y - 300f, -50f);
				break;
			}
		}
		
		// This flattens this component's own transform, which the pan coroutines move. It may not
		// be the object held in _mainCamera.
		Vector3 location = transform.position;
		location.y = 0f;
		transform.position = location;
		
		// Subscribing only after the camera is placed means a drag cannot move it before its start
		// position is set.
		InteractionController.Instance.ScreenTouchesMovedEvent += TouchesMoved;
	}
	
    /// <summary>
    /// Shows the opponent's side for 3 seconds and then returns to the player's own side. Speed is
    /// in units per frame, with no deltaTime, so pan time depends on frame rate. For example, a
    /// 600-unit gap takes 120 frames.
    /// </summary>
    public IEnumerator PanAtStart()
    {
		_isPanning = true;
    
    	Vector3 player1Position = new Vector3(_maxScrollLeft, _player1Map.transform.position.y - 300f, -50f);
    	Vector3 player2Position = new Vector3(_maxScrollRight, _player2Map.transform.position.y - 300f, -50f);
    	
    	Vector3 thisPlayer = FortressGameManager.Instance.MyNumber == 1 ? player1Position : player2Position;
    	Vector3 otherPlayer = FortressGameManager.Instance.MyNumber == 1 ? player2Position : player1Position;
		
		float speed = 5f;
		
        // MoveTowards never overshoots its target, so each loop ends on or within 0.5 of the
        // target x.
        while (Mathf.Abs(transform.position.x - otherPlayer.x) > 0.5f)
        {
        	Vector3 position = transform.position;
        	position.x = Mathf.MoveTowards(position.x, otherPlayer.x, speed);
        	transform.position = position;
        	
        	yield return null;
        }

        yield return new WaitForSeconds(3f);

        while (Mathf.Abs(transform.position.x - thisPlayer.x) > 0.5f)
        {
        	Vector3 position = transform.position;
        	position.x = Mathf.MoveTowards(position.x, thisPlayer.x, speed);
        	transform.position = position;
        	
        	yield return null;
        }
                
        _isPanning = false;
    }
    
    public IEnumerator PanToSelf()
    {
    	_isPanning = true;
    
    	float selfX = FortressGameManager.Instance.MyNumber == 1 ? _maxScrollLeft : _maxScrollRight;
    	
    	float speed = 5f;

        while (Mathf.Abs(transform.position.x - selfX) > 0.5f)
        {
        	Vector3 position = transform.position;
        	position.x = Mathf.MoveTowards(position.x, selfX, speed);
        	transform.position = position;
        	
        	yield return null;
        }
        
        _isPanning = false;
    }

    public IEnumerator PanToOpponent()
    {
    	_isPanning = true;
    
    	// Player 1's opponent sits at the right limit and player 2's at the left, the mirror of
    	// PanToSelf.
    	float opponentX = FortressGameManager.Instance.MyNumber == 1 ? _maxScrollRight : _maxScrollLeft;
    	
    	float speed = 5f;

        while (Mathf.Abs(transform.position.x - opponentX) > 0.5f)
        {
        	Vector3 position = transform.position;
        	position.x = Mathf.MoveTowards(position.x, opponentX, speed);
        	transform.position = position;
        	
        	yield return null;
        }
        
        _isPanning = false;
    }
	
	private void TouchesMoved(InteractionController.ICTouch[] touches)
	{
		// If we are currently paning ignore touch input
		if (_isPanning)
		{
			return;
		}
		
		// Only multi-touch drags pan the camera, and only the first touch's horizontal delta is
		// used. Subtracting it makes the view follow the fingers. For example, x 100, delta -20
		// and scale 1.5 give 130, which is then clamped to the scroll limits.
		if (touches.Length > 1)
		{
			Vector3 position = _mainCamera.transform.position;
			position.x -= touches[0].deltaPosition.x * _speedScale;
			
			if (position.x < _maxScrollLeft) 
			{
				position.x = _maxScrollLeft;
			}
			
			if (position.x > _maxScrollRight) 
			{
				position.x = _maxScrollRight;
			}
			
			_mainCamera.transform.position = position;
			
			if (TutorialManager.Instance.TutorialState == TutorialState.PanCamera)
			{
				// Exact float equality works here because the clamp above assigns the limit value
				// itself whenever the drag reaches or passes it.
				if (_mainCamera.transform.position.x == _maxScrollLeft)
				{
					StartCoroutine(TutorialManager.Instance.NextTutorialState());
				}
			}
			
			if (TutorialManager.Instance.TutorialState == TutorialState.PanCameraBack)
			{
				if (_mainCamera.transform.position.x == _maxScrollRight)
				{
					StartCoroutine(TutorialManager.Instance.NextTutorialState());
				}
			}
		}
	}
	
	public void Enable(bool enable)
	{
		enabled = enable;
		
		// Remove watch for touches
		if (enabled)
		{
			// Removing the handler before adding it keeps it subscribed only once, however many
			// times Enable(true) is called. Removing a handler that is not subscribed does
			// nothing.
			InteractionController.Instance.ScreenTouchesMovedEvent -= TouchesMoved;
			InteractionController.Instance.ScreenTouchesMovedEvent += TouchesMoved;
		}
		else
		{
			InteractionController.Instance.ScreenTouchesMovedEvent -= TouchesMoved;
		}
	}
}
