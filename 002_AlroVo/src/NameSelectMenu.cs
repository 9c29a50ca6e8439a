/*
 * Name-selection menu that offers a random name with a six-character suffix. The player can edit
 * it with the touch-screen keyboard and saves it by pressing Okay, which requires at least four
 * characters. The Existing button instead opens a two-field Android prompt, and its result goes to
 * LoginManager as a login attempt. Update destroys the menu once LoginManager reports a login.
 */
using UnityEngine;
using System.Collections;

public class NameSelectMenu : IButtonListener
{
	[SerializeField]
	private TextMesh _nameTextMesh;
	
	private TouchScreenKeyboard _keyBoard;
	
	private string _name = string.Empty;
	
	private void Awake()
	{
		// The int form of Random.Range excludes the upper bound, so this yields 0 to 6, and 6
		// takes the default User.
		switch (Random.Range (0,7))
		{
			case 0:
				_name = "Oliver";
				break;
			case 1:
				_name = "Graham";
				break;
			case 2:
				_name = "Riggs";
				break;
			case 3:
				_name = "Astoria";
				break;
			case 4:
				_name = "Huggable";
				break;
			case 5:
				_name = "Wil";
				break;
			default:
				_name = "User";
				break;
		}
		
		// Adds the first six hex characters of a new GUID's string form; Huggable plus the suffix
		// makes exactly 14 characters.
		_name += System.Guid.NewGuid ().ToString ().Substring (0, 6);
		
		_nameTextMesh.text = _name;
	}

	private IEnumerator NameInput()
	{
		_keyBoard = TouchScreenKeyboard.Open (_name);
		
		// Copies the keyboard text to the display each frame until the keyboard reports it is
		// done.
		while (_keyBoard.done == false) 
		{
			_nameTextMesh.text = _keyBoard.text;
			yield return null;
		}
		
		// Entries under four characters are dropped and the previous name is shown again; longer
		// ones are cut to 14, so a 20-character entry keeps its first 14.
		if (_keyBoard.text.Length >= 4)
		{
			_name = _keyBoard.text.Substring(0, Mathf.Min(_keyBoard.text.Length, 14));
		}

		_nameTextMesh.text = _name;
		
		yield break;
	}

	private void Update()
	{
		if (LoginManager.Instance.IsLoggedIn)
			Destroy(gameObject);
	}
	
	private void OkayButton()
	{
		_name = _name.Substring(0, Mathf.Min(_name.Length, 14));
		
		// Names shorter than four characters leave the menu open without saving.
		if (_name.Length >=4)
		{
			DataManager.Instance.UserSelectedName = _name;
			DataManager.Instance.SaveDataLocally();
			Destroy (gameObject);
		}
	}
	
	public override void ButtonUnpressed (GUIButton button)
	{
		if (button.name.Contains ("OkayButton"))
		{
			OkayButton();
		}
		else if (button.name.Contains("ExistingButton"))
		{
			ExistingAccountButton();
		}
	}
	
	private void ExistingAccountButton()
	{
		EtceteraAndroid.showAlertPromptWithTwoFields ("SkyVu Network Login", string.Empty, string.Empty, "GamerTag", string.Empty, "password", "Okay", "Cancel");
		// Both handlers are removed on either outcome, so a finished or canceled prompt leaves no
		// listener.
		EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent += ExistingAccountPrompt;
		EtceteraAndroidManager.twoFieldPromptCancelledEvent += ExistingAccountPromptCancelled;
	}
	
	private void ExistingAccountPrompt (string arg1, string arg2)
	{
		EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent -= ExistingAccountPrompt;
		EtceteraAndroidManager.twoFieldPromptCancelledEvent -= ExistingAccountPromptCancelled;
		
		LoginManager.Instance.AttemptLoginUser(arg1, arg2, false); 
	}
	
	private void ExistingAccountPromptCancelled ()
	{
		EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent -= ExistingAccountPrompt;
		EtceteraAndroidManager.twoFieldPromptCancelledEvent -= ExistingAccountPromptCancelled;
	}
	
	public override void ButtonPressed (GUIButton button)
	{
		if (button.name.Contains ("nameInput"))
		{
			// Stops any running input coroutine so that two loops do not write to the display at
			// once.
			StopAllCoroutines();
			
			StartCoroutine (NameInput());
		}
	}
	
	private void OnDestroy()
	{
	}
}
