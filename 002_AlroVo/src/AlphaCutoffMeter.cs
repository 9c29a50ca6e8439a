using UnityEngine;

/// <summary>
/// A meter drawn with an alpha-cutoff material: the part of its graded texture whose alpha falls below the cutoff
/// is not drawn. A percent (0 to 1) is the cutoff, so 0 shows the whole meter and 1 hides it.
/// </summary>
public class AlphaCutoffMeter : MonoBehaviour
{
    /// <summary>
    /// The renderer of the meter; the one on this object when not set.
    /// </summary>
    [SerializeField]
    private Renderer _renderer;

    private bool _isFilling;

    private float _fillFrom;

    private float _fillTo;

    private float _fillSeconds;

    private float _fillElapsed;

    private Renderer MeterRenderer
    {
        get
        {
            if (_renderer == null)
            {
                _renderer = renderer;
            }

            return _renderer;
        }
    }

    /// <summary>
    /// Sets the cutoff, stopping a fill that is running.
    /// </summary>
    public void SetPercent(float percent)
    {
        _isFilling = false;
        ApplyPercent(percent);
    }

    /// <summary>
    /// Tints the meter.
    /// </summary>
    public void SetColor(Color color)
    {
        MeterRenderer.material.color = color;
    }

    /// <summary>
    /// Moves the cutoff from one percent to another over the given seconds of game time.
    /// </summary>
    public void FillOverDuration(float fromPercent, float toPercent, float seconds)
    {
        _fillFrom = fromPercent;
        _fillTo = toPercent;
        _fillSeconds = seconds;
        _fillElapsed = 0f;
        _isFilling = true;
        ApplyPercent(fromPercent);
    }

    void Update()
    {
        if (_isFilling)
        {
            _fillElapsed += Time.deltaTime;
            if (_fillElapsed >= _fillSeconds)
            {
                _isFilling = false;
                ApplyPercent(_fillTo);
            }
            else
            {
                ApplyPercent(_fillFrom + (_fillTo - _fillFrom) * _fillElapsed / _fillSeconds);
            }
        }
    }

    private void ApplyPercent(float percent)
    {
        MeterRenderer.material.SetFloat("_Cutoff", Mathf.Clamp(percent, 0f, 1f));
    }
}
