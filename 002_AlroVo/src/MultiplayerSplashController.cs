using UnityEngine;

/// <summary>
/// The splash shown while a versus match's scene loads on both sides; it stays over the level
/// load until the match loader hides it.
/// </summary>
public class MultiplayerSplashController : MonoBehaviour
{
	private static MultiplayerSplashController _instance;

	public static MultiplayerSplashController Instance
	{
		get { return _instance; }
	}

	private void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void HideAndDestroy()
	{
		foreach (Renderer splashRenderer in GetComponentsInChildren<Renderer>())
		{
			splashRenderer.enabled = false;
		}
		Destroy(gameObject);
	}
}
