/*
 * Button listener whose pressed and unpressed handlers both do nothing.
 */
using SkyVu.Common;

/// <summary>Temporary class for testing.</summary>
public class TempListener: IButtonListener {

	public override void ButtonPressed(GUIButton button) {
	}

	public override void ButtonUnpressed(GUIButton button) {
	}
}
