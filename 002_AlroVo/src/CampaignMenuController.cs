/*
 * Campaign menu that routes button releases to other menus loaded from Resources. Each branch
 * places the new menu under this menu's parent. Opening the level chooser keeps this menu alive
 * and hides the listed renderers until the chooser flow ends. Back and resume replace this menu
 * and destroy it.
 */
using System.Collections;
using UnityEngine;
using SkyVuEngine.SkyVuNetwork.Client;
using SkyVuEngine.Core.Enums;
using ExitGames.Client.Photon;

public class CampaignMenuController : IButtonListener
{
	#region Privates
    [SerializeField]
    GameObject _campaignManager = null;
    [SerializeField]
    Renderer[] _hideOnChoose = null;
    #endregion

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
		// These four steps run on every release, before the button name is checked, so even the
		// back button leaves Photon offline and the game in campaign mode.
		PhotonNetwork.Disconnect();
		PhotonNetwork.offlineMode = true;
		FortressGameManager.Instance.CurrentGameMode = GameMode.Campaign;
		FortressGameManager.Instance.CurrentGameType = GameType.Campaign;
		
        if (button.gameObject.name.Contains("ChooseLevelButton"))
        {
            GameObject chooseOptions = Instantiate(Resources.Load("ChooseLevelMenu")) as GameObject;
            chooseOptions.transform.parent = transform.parent;
            // The chooser is placed in front of this menu at local z -2, and this menu stays in
            // the scene underneath it.
            chooseOptions.transform.localPosition = new Vector3(0, 0, -2f);
            StartCoroutine("WaitForChooseLevelToClose", chooseOptions);
        }
        else if (button.gameObject.name.Contains("BackButton"))
        {
            GameObject mainMenu = Instantiate(Resources.Load("MainMenu")) as GameObject;
            mainMenu.transform.parent = transform.parent;
            mainMenu.transform.localPosition = Vector3.zero;
            Destroy(this.gameObject);
        }
        else if (button.gameObject.name.Contains("ResumeButton"))
        {
            GameObject placingScreen = Instantiate(Resources.Load("UpgradeMenu")) as GameObject;
            placingScreen.transform.parent = transform.parent;
            placingScreen.transform.localPosition = Vector3.zero;
            Destroy(this.gameObject);
        }
    }
	#endregion
	
	#region Helpers
	/// <summary>
	/// The listed renderers are hidden until both the chooser object and
	/// ChooseLevelDetailMenuController.Instance are gone. The destroyed-object checks rely on
	/// Unity's overloaded null comparison. The detail menu's X button points Instance at a newly
	/// created chooser, so the renderers stay hidden until that chooser closes too.
	/// </summary>
	IEnumerator WaitForChooseLevelToClose(GameObject options)
    {
        foreach (Renderer r in _hideOnChoose)
        {
            r.enabled = false;
        }
        while(options != null || ChooseLevelDetailMenuController.Instance != null)
        {
            yield return null;
        }

        foreach (Renderer r in _hideOnChoose)
        {
            r.enabled = true;
        }
    }
	#endregion
}
