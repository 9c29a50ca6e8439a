/*
 * Room-search box that tells subscribers the search was canceled or passes on the shown search
 * text, destroying itself either way. Tapping the text button opens an Android prompt and
 * subscribes two handlers to its static events. Whichever outcome fires removes both handlers, so
 * the box does not keep listening after that prompt.
 */
using System;
using UnityEngine;

public class MultiplayerSearchForRoomBox : IButtonListener
{
	[SerializeField]
	private TextMesh _searchText;
	
	public event Action SearchCanceled;
	
	public event Action<string> SearchQueryEntered;

	public override void ButtonUnpressed (GUIButton button)
	{
		switch (button.name)
		{
			case "CancelButton":
				if (SearchCanceled != null)
					SearchCanceled();
				
				Destroy (gameObject);
				break;
			case "SearchButton":
				// Sends whatever the text mesh holds, which is its starting text if no prompt has
				// finished.
				if (SearchQueryEntered != null)
					SearchQueryEntered(_searchText.text);
				
				Destroy (gameObject);
				break;

			case "SearchTextButton":
				StopAllCoroutines ();
				
				EtceteraAndroidManager.promptFinishedWithTextEvent += PasswordInputFinished;
				EtceteraAndroidManager.promptCancelledEvent += PasswordInputCancelled;
				EtceteraAndroid.showAlertPrompt ("Find Room", "Room Name", "Room Name", string.Empty, "Okay", "Cancel");
				break;
		}
	}

	private void PasswordInputFinished(string text)
	{
		_searchText.text = text;
		EtceteraAndroidManager.promptFinishedWithTextEvent -= PasswordInputFinished;
		EtceteraAndroidManager.promptCancelledEvent -= PasswordInputCancelled;
	}

	
	private void PasswordInputCancelled()
	{
		EtceteraAndroidManager.promptFinishedWithTextEvent -= PasswordInputFinished;
		EtceteraAndroidManager.promptCancelledEvent -= PasswordInputCancelled;
	}
}
