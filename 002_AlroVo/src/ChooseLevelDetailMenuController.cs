/*
 * Detail popup for one campaign. One of the three view methods sets the background sprite and
 * campaign number, then labels each level text. A level-button release reads the level from the
 * button name and starts it through CampaignManager. The static Instance holds a GameObject that
 * Awake sets to this popup. The X button repoints it to a newly opened chooser, and other menus
 * poll it to learn when this flow has ended.
 */
using UnityEngine;

public class ChooseLevelDetailMenuController : PopupMenuController
{
    #region Privates
    [SerializeField]
    private tk2dSprite _backgroundSprite = null;
    [SerializeField]
    private GameObject _campaignManager = null;
    [SerializeField]
    private TextMesh[] _levelTextMeshes = null;
    [SerializeField]
    private GameObject _highlight = null;

    private static GameObject _gameObject = null;
    /// <summary>
    /// This stays 1 when no view method is called, so levels then start in campaign 1.
    /// </summary>
    private int _campaignNumber = 1;
    #endregion

    #region Properties
    public static GameObject Instance
    {
        get { return _gameObject; }
    }
    #endregion
    
    #region Mono
    void Awake()
     {
        Debug.Log ("Awake!");
        _gameObject = this.gameObject;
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
        if (button.name.Contains("XButton"))
        {
            GameObject chooseOptions = Instantiate(Resources.Load("ChooseLevelMenu")) as GameObject;
            chooseOptions.transform.position = transform.position;
            // Instance is moved to the new chooser before this popup exits, so code waiting on
            // Instance keeps waiting until the chooser is closed.
            _gameObject = chooseOptions.gameObject;

            Exit();
        }
        else if (button.name.Contains("LevelNumberButton"))
        {
            LevelNumberButtonUnpressed(button);
        }
    }
    #endregion

    #region Methods
    private void LevelNumberButtonUnpressed(GUIButton button)
    {
        // The campaign is stored before the name is checked, so even an unmatched button changes
        // CurrentCampaign.
        CampaignManager.Instance.CurrentCampaign = _campaignNumber;

        int level = 0;

        // The pattern includes its underscores, so "_10_" does not match "_1_". For example,
        // "LevelNumberButton_7_" gives level 7.
        if (button.name.Contains("_1_"))
        {
            level = 1;
        }
        else if (button.name.Contains("_2_"))
        {
            level = 2;
        }
        else if (button.name.Contains("_3_"))
        {
            level = 3;
        }
        else if (button.name.Contains("_4_"))
        {
            level = 4;
        }
        else if (button.name.Contains("_5_"))
        {
            level = 5;
        }
        else if (button.name.Contains("_6_"))
        {
            level = 6;
        }
        else if (button.name.Contains("_7_"))
        {
            level = 7;
        }
        else if (button.name.Contains("_8_"))
        {
            level = 8;
        }
        else if (button.name.Contains("_9_"))
        {
            level = 9;
        }
        else if (button.name.Contains("_10_"))
        {
            level = 10;
        }

        // A name with no pattern leaves level at 0, so an error is logged and no level loads.
        if (level <= 0)
        {
            Debug.LogError("Invalid level selected");
            return;
        }

        CampaignManager.Instance.CurrentLevel = level;
        CampaignManager.Instance.LoadAndStartLevel(level, _campaignNumber, true, false);
    }

    void SetupView()
    {
        for (int i=0; i<_levelTextMeshes.Length; i++)
        {
            // For campaign 2, the first slot reads "2-1" and the third reads "2-3".
            _levelTextMeshes[i].text = _campaignNumber + "-" + (i+1);
        }
    }

    public void ShowFieldView()
    {  
        _backgroundSprite.spriteId = _backgroundSprite.collection.GetSpriteIdByName("field_bg");
        _campaignNumber = 1;

        SetupView();
    }

    public void ShowCanyonView()
    {
        _backgroundSprite.spriteId = _backgroundSprite.collection.GetSpriteIdByName("canyon_bg");
        _campaignNumber = 2;

        SetupView();
    }

    public void ShowJungleView()
    {  
        _backgroundSprite.spriteId = _backgroundSprite.collection.GetSpriteIdByName("canyon_bg");
        _campaignNumber = 3;

        SetupView();
    }
    #endregion
}
