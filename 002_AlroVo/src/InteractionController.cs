using System;
using UnityEngine;

/// <summary>
/// Turns the engine's touches (or, where there are none, the mouse as one finger) into the input events the game
/// subscribes to. It sits on the main camera. Each frame, for the fingers that began, moved or ended:
/// - ScreenTouch*Event: the first finger, in screen pixels;
/// - ScreenTouches*Event: every finger on the screen;
/// - CastTouch*Event: the world point under the first finger;
/// - CastTileTouch*Event: the point and the <see cref="Tile"/> under the first finger (a null tile off the board).
/// </summary>
public class InteractionController : MonoBehaviour
{
    /// <summary>
    /// One finger: where it is on the screen and how far it moved since the last frame, in pixels.
    /// </summary>
    public class ICTouch
    {
        public ICTouch(Vector2 position, Vector2 deltaPosition)
        {
            this.position = position;
            this.deltaPosition = deltaPosition;
        }

        public Vector2 position { get; private set; }

        public Vector2 deltaPosition { get; private set; }
    }

    /// <summary>
    /// The layers the tile events cast against.
    /// </summary>
    [SerializeField]
    private LayerMask _tileLayerMask = 1 << LayerMask.NameToLayer("Tile");

    private Camera _camera;

    private Vector3 _lastMousePosition;

    private int _currentNumberOfTouches;

    public event Action<ICTouch> ScreenTouchBeganEvent;
    public event Action<ICTouch> ScreenTouchMovedEvent;
    public event Action<ICTouch> ScreenTouchEndedEvent;

    public event Action<ICTouch[]> ScreenTouchesBeganEvent;
    public event Action<ICTouch[]> ScreenTouchesMovedEvent;
    public event Action<ICTouch[]> ScreenTouchesEndedEvent;

    public event Action<Vector3> CastTouchBeganEvent;
    public event Action<Vector3> CastTouchMovedEvent;
    public event Action<Vector3> CastTouchEndedEvent;

    public event Action<Vector3, Tile> CastTileTouchBeganEvent;
    public event Action<Vector3, Tile> CastTileTouchMovedEvent;
    public event Action<Vector3, Tile> CastTileTouchEndedEvent;

    /// <summary>
    /// Gets the interaction controller of the main camera. It is kept when the camera is destroyed, so the menus
    /// destroyed with it can still unsubscribe; the next camera's Awake replaces it.
    /// </summary>
    public static InteractionController Instance { get; private set; }

    /// <summary>
    /// Gets how many fingers are on the screen this frame (1 while the mouse button is held).
    /// </summary>
    public int CurrentNumberOfTouches
    {
        get { return _currentNumberOfTouches; }
    }

    void Awake()
    {
        Instance = this;
        _camera = GetComponent<Camera>();
    }

    void Update()
    {
        if (Input.touchCount > 0)
        {
            Touch[] touches = Input.touches;
            _currentNumberOfTouches = touches.Length;

            ICTouch[] icTouches = new ICTouch[touches.Length];
            bool began = false;
            bool moved = false;
            bool ended = false;
            for (int i = 0; i < touches.Length; i++)
            {
                icTouches[i] = new ICTouch(touches[i].position, touches[i].deltaPosition);
                began |= touches[i].phase == TouchPhase.Began;
                moved |= touches[i].phase == TouchPhase.Moved;
                ended |= touches[i].phase == TouchPhase.Ended || touches[i].phase == TouchPhase.Canceled;
            }

            TouchPhase phase = touches[0].phase;
            Dispatch(
                icTouches,
                phase == TouchPhase.Began,
                phase == TouchPhase.Moved,
                phase == TouchPhase.Ended || phase == TouchPhase.Canceled,
                began,
                moved,
                ended);
        }
        else if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
        {
            Vector3 mousePosition = Input.mousePosition;
            bool down = Input.GetMouseButtonDown(0);
            bool up = Input.GetMouseButtonUp(0);
            bool moved = !down && !up && (mousePosition.x != _lastMousePosition.x || mousePosition.y != _lastMousePosition.y);
            Vector2 delta = down ? Vector2.zero : new Vector2(mousePosition.x - _lastMousePosition.x, mousePosition.y - _lastMousePosition.y);
            _lastMousePosition = mousePosition;
            _currentNumberOfTouches = up ? 0 : 1;

            ICTouch[] icTouches = new ICTouch[] { new ICTouch(new Vector2(mousePosition.x, mousePosition.y), delta) };
            Dispatch(icTouches, down, moved, up, down, moved, up);
        }
        else
        {
            _currentNumberOfTouches = 0;
        }
    }

    /// <summary>
    /// Raises the events of the phases seen this frame: began before moved before ended.
    /// </summary>
    private void Dispatch(ICTouch[] touches, bool firstBegan, bool firstMoved, bool firstEnded, bool anyBegan, bool anyMoved, bool anyEnded)
    {
        ICTouch first = touches[0];

        if (anyBegan && ScreenTouchesBeganEvent != null) ScreenTouchesBeganEvent(touches);
        if (firstBegan)
        {
            if (ScreenTouchBeganEvent != null) ScreenTouchBeganEvent(first);
            Cast(first, CastTouchBeganEvent, CastTileTouchBeganEvent);
        }

        if (anyMoved && ScreenTouchesMovedEvent != null) ScreenTouchesMovedEvent(touches);
        if (firstMoved)
        {
            if (ScreenTouchMovedEvent != null) ScreenTouchMovedEvent(first);
            Cast(first, CastTouchMovedEvent, CastTileTouchMovedEvent);
        }

        if (anyEnded && ScreenTouchesEndedEvent != null) ScreenTouchesEndedEvent(touches);
        if (firstEnded)
        {
            if (ScreenTouchEndedEvent != null) ScreenTouchEndedEvent(first);
            Cast(first, CastTouchEndedEvent, CastTileTouchEndedEvent);
        }
    }

    /// <summary>
    /// Raises a cast event with the world point under the touch, and a tile event with the point on the tile
    /// under it (or the world point and null when no tile is there).
    /// </summary>
    private void Cast(ICTouch touch, Action<Vector3> castEvent, Action<Vector3, Tile> castTileEvent)
    {
        if (castEvent == null && castTileEvent == null)
        {
            return;
        }

        Camera touchCamera = _camera != null ? _camera : CameraManager.MainCamera;
        Vector3 point = touchCamera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 0f));

        if (castEvent != null)
        {
            castEvent(point);
        }

        if (castTileEvent != null)
        {
            Tile tile = null;
            RaycastHit hit;
            if (Physics.Raycast(point + new Vector3(0f, 0f, -1000f), new Vector3(0f, 0f, 1f), out hit, Mathf.Infinity, _tileLayerMask))
            {
                point = hit.point;
                tile = hit.collider.GetComponent<Tile>();
            }

            castTileEvent(point, tile);
        }
    }
}
