/*
 * Draws a tower's health bar, which stays hidden until SetHealth is called. MoveToPercentRoutine
 * then steps the shown percent toward the target. On each step it rescales the bar and picks a
 * colour. When it reaches the target, HideRoutine hides the renderers after _secondsUntilHide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TowerHealthBarController : MonoBehaviour 
{
	#region Public properties

	[SerializeField] private Transform _healthTransform;
	[SerializeField] private tk2dSprite _healthSprite;
	[SerializeField] private List<Color> _maxToMinColors;

    [SerializeField] private Vector2 _scaleRange = new Vector2(0f, 10f);
	[SerializeField] private float _secondsUntilHide = 5f;

	[SerializeField] private float _percentInterval = .025f;
	[SerializeField] private float _percentCountTimeInterval = .025f;

	#endregion

	#region Private properties

	private float _currentPercent = 1f;
	private float _targetPercent = 1f;
	private Renderer[] _renderers;

	/// <summary>
	/// Starts true so that the SetRenderers(false) call in Awake passes the change check and really
	/// disables the renderers.
	/// </summary>
	private bool _isVisible = true;

	#endregion

	#region Unity methods

	private void Awake()
	{
		_renderers = GetComponentsInChildren<Renderer>();
		SetRenderers(false);
	}

	#endregion

	#region Private methods

	private void SetRenderers(bool isEnabled)
	{
		if (_isVisible != isEnabled)
		{
			foreach (Renderer rendererComponent in _renderers)
			{
				rendererComponent.enabled = isEnabled;
			}
			_isVisible = isEnabled;
		}
	}

	private void SetColor()
    {
		if (_maxToMinColors.Count > 0)
        {
			// Lower health picks a later colour. With 4 colours and 60% health, 4 × 0.4 = 1.6,
			// which gives index 1. Full health gives 0, and 0% gives 4, which is clamped to 3.
			int index = Mathf.Clamp((int)(_maxToMinColors.Count * (1d - _currentPercent)), 0, _maxToMinColors.Count - 1);
            _healthSprite.color = _maxToMinColors[index];
        }
    }

	public void SetHealth(float current, float max)
	{
		// The target is not clamped here, but SetPercent clamps what is drawn to the 0 to 1 range.
		_targetPercent = current / max;
		StopCoroutine("MoveToPercentRoutine");
		StopCoroutine("HideRoutine");
		StartCoroutine(MoveToPercentRoutine());
	}

	private void SetPercent(float percent)
	{
		percent = Mathf.Clamp(percent, 0f, 1f);
		Vector3 localScale = _healthTransform.localScale;
		// With the default range (0, 10), 50% sets the x scale to 5.
		localScale.x = _scaleRange.x + (_scaleRange.y * percent);
		_healthTransform.localScale = localScale;
	}

	#endregion

	#region Coroutine methods

	private IEnumerator HideRoutine()
	{
		yield return new WaitForSeconds(_secondsUntilHide);
		SetRenderers(false);
	}

	private IEnumerator MoveToPercentRoutine()
	{
		SetRenderers(true);

		while (_currentPercent != _targetPercent)
		{
			if (_currentPercent < _targetPercent)
			{
				_currentPercent += _percentInterval;
				if (_currentPercent >= _targetPercent)
				{
					// Snap to the target so the float comparison in the loop condition can end
					// instead of stepping past it.
					_currentPercent = _targetPercent;
				}
			}
			else if (_currentPercent > _targetPercent)
			{
				_currentPercent -= _percentInterval;
				if (_currentPercent <= _targetPercent)
				{
					_currentPercent = _targetPercent;
				}
			}
			SetPercent(_currentPercent);
            SetColor();
			yield return new WaitForSeconds(_percentCountTimeInterval);
		}

		StartCoroutine("HideRoutine");
	}

	#endregion
}
