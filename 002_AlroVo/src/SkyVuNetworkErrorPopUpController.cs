/*
 * Closes the network error popup through Exit when a button whose name contains "XButton" is
 * released.
 */
using UnityEngine;

public class SkyVuNetworkErrorPopupController : PopupMenuController
{
    public override void ButtonPressed(GUIButton button)
    {
    }
    public override void ButtonUnpressed(GUIButton button)
    {
        if(button.name.Contains("XButton"))
        {
            Exit();
        }
    }
}
