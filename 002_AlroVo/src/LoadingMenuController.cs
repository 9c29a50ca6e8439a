using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The loading screen, kept across scenes: shown while a level or scene loads, with one of its
/// tips. The game-over popup reads the tips too.
/// </summary>
public class LoadingMenuController : MonoBehaviour
{
	private static LoadingMenuController _instance;

	[SerializeField]
	private TextMesh _tipText;

	[SerializeField]
	private List<string> _tips = new List<string>
	{
		"Generators grab huggables and turn them into joules.",
		"Recycle a tower to get some of its joules back.",
		"Your hero's weapon recharges after it runs out of ammo.",
		"Grenades clear a crowd of huggables in a hurry.",
		"Upgrade your fortress to make it last longer."
	};

	private bool _isShown;
	private float _shownSince;

	public static LoadingMenuController Instance
	{
		get { return _instance; }
	}

	public List<string> Tips
	{
		get { return _tips; }
	}

	/// <summary>
	/// Seconds (real time) the screen has been up since Enable; 0 while hidden.
	/// </summary>
	public float TimeDisplayed
	{
		get { return _isShown ? Time.realtimeSinceStartup - _shownSince : 0f; }
	}

	private void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Shows the screen with a random tip; the time shown counts from the first Enable.
	/// </summary>
	public void Enable()
	{
		if (!_isShown)
		{
			_shownSince = Time.realtimeSinceStartup;
		}
		_isShown = true;

		if (_tipText != null && _tips.Count > 0)
		{
			_tipText.text = _tips[Random.Range(0, _tips.Count)];
		}
		SetVisible(true);
	}

	public void Disable()
	{
		_isShown = false;
		SetVisible(false);
	}

	private void SetVisible(bool visible)
	{
		foreach (Renderer screenRenderer in GetComponentsInChildren<Renderer>())
		{
			screenRenderer.enabled = visible;
		}
	}
}
