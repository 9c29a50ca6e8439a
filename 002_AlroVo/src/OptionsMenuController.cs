using UnityEngine;

/// <summary>
/// The options menu (prefab "OptionsMenu", opened by the main menu's OptionsButton): a switch each for the music,
/// the sound effects, the voice and the levels' dialogues of <see cref="GameOptions"/>, each shown down while its
/// option is off and saved with the player's data as it changes; a button opening the credits; and the X (or back)
/// button closing the menu.
/// </summary>
public class OptionsMenuController : IButtonListener
{
	[SerializeField]
	private GUIToggleButton _musicButton;
	[SerializeField]
	private GUIToggleButton _soundButton;
	[SerializeField]
	private GUIToggleButton _voiceButton;
	[SerializeField]
	private GUIToggleButton _dialogueButton;

	private void Start()
	{
		ShowOptions();
	}

	public override void ButtonUnpressed(GUIButton button)
	{
		GameOptions options = GameOptions.Instance;

		if (button.name.Contains("MusicButton"))
		{
			options.MusicOn = !options.MusicOn;
		}
		else if (button.name.Contains("SoundButton"))
		{
			options.SoundOn = !options.SoundOn;
		}
		else if (button.name.Contains("VoiceButton"))
		{
			options.VoiceOn = !options.VoiceOn;
		}
		else if (button.name.Contains("DialogueButton"))
		{
			options.DialogueOn = !options.DialogueOn;
		}
		else if (button.name.Contains("CreditsButton"))
		{
			GameObject credits = Instantiate(Resources.Load("CreditsMenu")) as GameObject;
			credits.transform.parent = transform.parent;
			credits.transform.localPosition = new Vector3(0, 0, -3);
			return;
		}
		else
		{
			if (button.name.Contains("XButton") || button.name.Contains("BackButton"))
			{
				Destroy(gameObject);
			}
			return;
		}

		ShowOptions();
		// Saving the player's data copies the options into it first.
		DataManager.Instance.SaveDataLocally();
	}

	/// <summary>
	/// Puts each switch down while its option is off.
	/// </summary>
	private void ShowOptions()
	{
		GameOptions options = GameOptions.Instance;
		_musicButton.SetIsDown(!options.MusicOn);
		_soundButton.SetIsDown(!options.SoundOn);
		_voiceButton.SetIsDown(!options.VoiceOn);
		_dialogueButton.SetIsDown(!options.DialogueOn);
	}
}
