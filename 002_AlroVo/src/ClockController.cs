using UnityEngine;

/// <summary>
/// The clock of the after-action menu: its hand turns while the level time counts up.
/// </summary>
public class ClockController : MonoBehaviour
{
    /// <summary>
    /// The hand that turns.
    /// </summary>
    [SerializeField]
    private Transform _hand;

    /// <summary>
    /// How far the hand turns in a second, clockwise.
    /// </summary>
    [SerializeField]
    private float _degreesPerSecond = 360f;

    /// <summary>
    /// Gets or sets whether the hand turns.
    /// </summary>
    public bool ShouldSpin { get; set; }

    void Update()
    {
        if (ShouldSpin)
        {
            Transform hand = _hand != null ? _hand : transform;
            hand.rotation = hand.rotation * Quaternion.Euler(0f, 0f, -_degreesPerSecond * Time.deltaTime);
        }
    }
}
