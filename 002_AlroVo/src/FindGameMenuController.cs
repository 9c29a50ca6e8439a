using UnityEngine;

/// <summary>
/// Popup whose only action is closing through its X button.
/// </summary>
public class FindGameMenuController : PopupMenuController
{
	#region Overriden Methods
	/// <summary>
    /// Called when a button is pressed
    /// </summary>
    public override void ButtonPressed(GUIButton button)
    {
    }
    
    /// <summary>
    /// Called when a button is unpressed
    /// </summary>
    public override void ButtonUnpressed(GUIButton button)
    {
        if (button.gameObject.name.Contains("XButton"))
        {
            Exit();
        }
    }
	#endregion
}
