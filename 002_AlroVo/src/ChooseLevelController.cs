/*
 * Popup that lists campaign buttons and turns a release on one into a detail menu for that
 * campaign. The button's name is looked up among the serialized campaign objects to give a 1-based
 * campaign number. A new ChooseLevelDetailMenu is created at this popup's position and set up for
 * that number, and then this popup exits. Two flags record whether the campaign buttons and level
 * buttons are shown. They make the show and hide helpers do nothing when already in the wanted
 * state.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChooseLevelController : PopupMenuController
{
    #region Privates
    [SerializeField]
    GameObject[] _campaigns = null;
    [SerializeField]
    GameObject _commingSoon = null;
    [SerializeField]
    GameObject _backButtonPrefab = null;
    [SerializeField]
    GameObject _levelNumberButtonPrefab = null;
    
    private bool _campaignsAreVisible = false;
    private bool _levelsAreVisible = false;
    private GameObject[] _levels = null;
    #endregion

    #region Mono
    protected override void Start()
    {
        base.Start();

        // State is reset after the base setup: the campaign buttons count as visible and no level
        // buttons exist.
        _levels = null;
        _campaignsAreVisible = true;
        _levelsAreVisible = false;
    }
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
        // XButton and BackButton are checked by substring before the campaign lookup. A campaign
        // object whose name contains either text would be handled as that button.
        if (button.gameObject.name.Contains("XButton"))
        {
            Exit();
        }
        else if (button.gameObject.name.Contains("BackButton"))
        {
            // The campaign list is restored to its visible state before the popup exits.
            HideCampaignLevels();
            ShowCampaigns();

            Exit();
        }
        else
        {
            SelectCampaigns(button.gameObject.name);
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// The lookup compares whole names, so releases from buttons that are not campaign objects do
    /// nothing. With duplicate names, IndexOf picks the first match. For example, with objects
    /// named A, B and C, releasing B gives index 1 and campaign 2.
    /// </summary>
    void SelectCampaigns(string buttonName)
    {
        List<string> campaignNames = new List<string>();
        foreach(GameObject campaign in _campaigns)
        {
            campaignNames.Add(campaign.name);
        }

        if (campaignNames.Contains(buttonName))
        {
            ShowCampaignLevels(campaignNames.IndexOf(buttonName) + 1);
        }
    }

    /// <summary>
    /// Shows the campaign levels
    /// </summary>
    void ShowCampaignLevels(int campaign)
    {
        GameObject levelDetailMenu = Instantiate(Resources.Load("ChooseLevelDetailMenu")) as GameObject;
        
        // The world position is copied, so the detail menu appears where this popup was.
        levelDetailMenu.transform.position = transform.position;
        
        // Numbers other than 1 to 3 leave the detail menu with no view call, but this popup still
        // exits below.
        switch (campaign)
        {
            case 1:
                levelDetailMenu.GetComponent<ChooseLevelDetailMenuController>().ShowFieldView();
            break;

            case 2:
                levelDetailMenu.GetComponent<ChooseLevelDetailMenuController>().ShowCanyonView();
            break;

            case 3:
                levelDetailMenu.GetComponent<ChooseLevelDetailMenuController>().ShowJungleView();
            break;
        }

        Exit();
    }

    void ShowCampaignLevels1()
    {
        _levels = new GameObject[10];
        
        int max = _levels.Length/2;
        
        for (int i=0; i<max; i++)
        {
            _levels[i] = Instantiate(_levelNumberButtonPrefab) as GameObject;
            _levels[i].transform.parent = transform;
            _levels[i].transform.localPosition = new Vector3(200 + i*100, -150, -0.8f);
        }

        for (int i=0; i<max; i++)
        {
            _levels[i+max] = Instantiate(_levelNumberButtonPrefab) as GameObject;
            _levels[i+max].transform.parent = transform;
            _levels[i+max].transform.localPosition = new Vector3(200 + i*100, -250, -0.8f);
        }
    }

	void ShowCampaignLevels2()
    {
        _levels = new GameObject[1];
        
        _levels[0] = Instantiate(_levelNumberButtonPrefab) as GameObject;
        _levels[0].transform.parent = transform;
        _levels[0].transform.localPosition = new Vector3(300, -150, -0.8f);
    }

    /// <summary>
    /// Hides the campaign levels
    /// </summary>
    void HideCampaignLevels()
    {
        // The visibility flag guards the whole teardown, so a second call destroys nothing and
        // leaves _levels as it is.
        if (_levelsAreVisible)
        {
            _levelsAreVisible = false;
            // Each level button is destroyed, and then the array is cleared so later calls see no
            // buttons.
            if (_levels != null)
            {
                for (int i=0; i<_levels.Length; i++)
                {
                    Destroy(_levels[i]);
                }
                _levels = null;
            }
        }
    }

    void MakeBackButton()
    {
        GameObject back = Instantiate(_backButtonPrefab) as GameObject;
        back.transform.parent = transform;
        back.transform.localPosition = new Vector3(750, 20, -0.8f);
        back.GetComponent<GUIButton>().Listener = this;
    }

    /// <summary>
    /// Shows all the campaigns
    /// </summary>
    void ShowCampaigns ()
    {
        // The campaign buttons are only shown when flagged hidden. The coming-soon renderer is
        // enabled in every case.
        if (!_campaignsAreVisible)
        {
            _campaignsAreVisible = true;
            foreach(GameObject campaign in _campaigns)
            {
                campaign.GetComponent<GUIButton>().Show();
            }
        }
        
        _commingSoon.renderer.enabled = true;
    }

    /// <summary>
    /// Hides all the campaigns
    /// </summary>
    void HideCampaigns ()        
    {
        // The campaign buttons are hidden only when flagged visible. The coming-soon renderer is
        // disabled in every case.
        if (_campaignsAreVisible)
        {
            _campaignsAreVisible = false;
            foreach(GameObject campaign in _campaigns)
            {
                campaign.GetComponent<GUIButton>().Hide();
            }
        }

        _commingSoon.renderer.enabled = false;
    }
    #endregion
}
