using UnityEngine;
using SkyVuEngine.Core.Enums;

/// <summary>
/// The pause menu of a match (prefabs "PauseMenu" and "MultiplayerPauseMenu"). The HUD freezes a
/// single-player game before opening it; resuming lets time run again at the game speed.
/// </summary>
public class PauseMenuController : IButtonListener
{
	private static PauseMenuController _instance;

	public static PauseMenuController Instance
	{
		get { return _instance; }
	}

	private void Awake()
	{
		_instance = this;
		if (FortressGameManager.Instance.CurrentGameType != GameType.Multiplayer)
		{
			FortressGameManager.Instance.IsPaused = true;
		}
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public override void ButtonUnpressed(GUIButton button)
	{
		if (button.name.Contains("ResumeButton"))
		{
			if (FortressGameManager.Instance.CurrentGameType != GameType.Multiplayer)
			{
				GameOptions.Instance.ResetTimeScale(true);
			}
			Destroy(gameObject);
		}
	}
}
