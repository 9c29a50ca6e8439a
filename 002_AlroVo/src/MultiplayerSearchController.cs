/*
 * Popup that ignores presses and loads IntroScene when a button whose name contains XButton is
 * released.
 */
using UnityEngine;

public class MultiplayerSearchController : PopupMenuController
{
	public override void ButtonPressed (GUIButton button)
	{
	}
	
	public override void ButtonUnpressed (GUIButton button)
	{
		if (button.name.Contains ("XButton")) {
			Application.LoadLevel("IntroScene");
		}
	}
}
