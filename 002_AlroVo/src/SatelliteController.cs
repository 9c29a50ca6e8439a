using UnityEngine;

/// <summary>
/// Handles the shooting and animating of the satellite to orbit around the tower
/// </summary>
public class SatelliteController : AttackTowerController
{
    [SerializeField]
    // The transform which the satellite will orbit
    private Transform _orbitTransform;

    [SerializeField]
    // The distance away from the satellite tower that the satellite will orbit
    private float _radius = 6.0f;

    // The starting local position of the orbit transform, which the satellite will always orbit about
    private Vector3 _startPosition;

    // The current time in the game the satellite began it's initial orbit
    private float _rotationStartTime;

    // The tower which the satellite belongs to
    protected BaseTowerController _host;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        // The start time is used as a phase offset in radians, so satellites placed at different
        // times sit at different points of the orbit.
        _rotationStartTime = Time.fixedTime;
        _startPosition = _orbitTransform.localPosition;

        base.Awake();
    }

    /// <summary>
    /// Storing the Host tower and informing it that it is the satelite's home.
    /// </summary>
    public override void Start()
    {
        base.Start();
        // The tile must already hold its placed tower when Start runs, or this lookup fails.
        _host = _tile.PlacedTower.GetComponent<BaseTowerController>();
        _host.Satellite = this;
    }

    /// <summary>
    /// Continuously repositions the satellite to follow an orbit around its tower
    /// </summary>
    public override void Update()
    {
        base.Update();
        Orbit();
    }

    /// <summary>
    /// Positions the satellite to follow an orbit around its tower
    /// </summary>
    private void Orbit()
    {
        Vector3 movePosition;

        // How often and far away the satellite's orbit is from its original position
        movePosition = _startPosition;
        // Angular speed is 3 radians per fixed second, one lap about every 2.1 s.
        movePosition.x += (Mathf.Cos(_rotationStartTime + (Time.fixedTime * 3)) * _radius);
        // The 0.75 vertical scale makes the orbit an ellipse, e.g. radius 6 gives 6 across and 4.5
        // up and down.
        movePosition.y += (Mathf.Sin(_rotationStartTime + (Time.fixedTime * 3)) * _radius * 0.75f);

        // Changing which side of the tower the satellite is on
        if (movePosition.y < _startPosition.y)
        {
            // On the lower half the satellite moves 0.2 forward in z and draws in front of the
            // tower; on the upper half it goes behind.
            movePosition.z = _startPosition.z - 0.2f;
        }
        else
        {
            movePosition.z = _startPosition.z + 0.2f;
        }

        _orbitTransform.localPosition = movePosition;
    }
}
