/*
 * Drives a six-slot fortress upgrade menu whose whole progress is the single integer
 * DataManager.Instance.FortressLevel. Each SelectFortress method reads that level and fills the
 * title and description meshes from the matching Tower. It then decides whether the slot is
 * buyable and stores the price and slot index in fields. ButtonUnpressed later spends those stored
 * prices, advances the level and rebuilds the selection. RefreshTierDark switches tier overlay
 * renderers off as levels are reached, and SelectNextPurchase reads those renderer flags, so it
 * must run after RefreshTierDark. An analytics summary collected in _flurryLog is sent on destroy
 * only if Refresh ran.
 */
using System.Collections.Generic;
using UnityEngine;

public class FortressMenuController : MonoBehaviour
{
    /// <summary>
    /// Header string copied into _titleText by Refresh; Start does not set it.
    /// </summary>
    [SerializeField]
    private string _fortressTitleText = "FORTRESS UPGRADE";
    [SerializeField]
    private TextMesh _titleText;

    /// <summary>
    /// Every mesh in each list receives the same text, so several copies of the title or
    /// description stay in sync.
    /// </summary>
    [SerializeField]
    private List<TextMesh> _fortressTitleTextMesh;
    [SerializeField]
    private List<TextMesh> _descriptionText;
    [SerializeField]
    private TextMesh _priceText;

    [SerializeField]
    private List<int> _fortressGameIds;

    /// <summary>
    /// _highlightLocations is indexed 0 to 5 by slot, so it needs six entries; the highlight moves
    /// to a slot's entry whenever that slot is selected.
    /// </summary>
    [SerializeField]
    private Transform _highlightTransform;
    [SerializeField]
    private List<Vector3> _highlightLocations;

    [SerializeField]
    private GUIButton _buyButton;

    /// <summary>
    /// Overlay renderers indexed 0 to 4 for slots 2, 3, 4, 5A and 5B; slot 1 has none. An enabled
    /// renderer means the tier is still dark, and SelectNextPurchase treats the highest disabled
    /// one as the current tier.
    /// </summary>
    [SerializeField]
    private List<Renderer> _tierDarkness;

    /// <summary>
    /// Only one of the two currency icons is shown at a time, chosen in SetPriceText.
    /// </summary>
    [SerializeField]
    private tk2dSprite _currencySpriteFreemium;
    [SerializeField]
    private tk2dSprite _currencySpritePremium;

    /// <summary>
    /// Set false at the start of every selection and true only in a buyable branch, so
    /// ButtonUnpressed cannot charge a price left over from a previously selected slot.
    /// </summary>
    private bool _canBuySelection = false;

    /// <summary>
    /// Prices of the current selection, passed to PlayerController.Spend. They are not cleared in
    /// non-buyable branches, and _canBuySelection stays false there, so those leftover values are
    /// never spent.
    /// </summary>
    private int _currentFreemiumPrice = 0;
    private int _currentPremiumPrice = 0;
    /// <summary>
    /// Slot index of the last selection: 0-3 for fortresses 1-4, 4 for 5A, 5 for 5B. It picks the
    /// achievement, decides 25 versus 35 when leaving level 23, and is re-selected after a
    /// purchase.
    /// </summary>
    private int _currentFortress = 0;

    /// <summary>
    /// Session summary sent once from OnDestroy; values are stored as bool.ToString() strings, so
    /// checks compare against true.ToString().
    /// </summary>
    private Dictionary<string, string> _flurryLog = new Dictionary<string, string>();

    void Awake()
    {
        // Seeding didEnable here means OnDestroy's indexer lookup finds the key even if Refresh
        // was never called.
        _flurryLog.Add("made purchase", false.ToString());
        _flurryLog.Add("menu", "fortress upgrade menu");
        _flurryLog.Add("didEnable", false.ToString());
    }
   

	/// <summary>
	/// Shows slot 1 on startup; Refresh later moves the selection to the next purchase.
	/// </summary>
	void Start () 
	{
        SelectFortress1();
	}

    /// <summary>
    /// Shows a single price. Premium wins whenever it is positive, otherwise freemium is shown;
    /// with both zero the text is empty and both icons are hidden. The format groups thousands, so
    /// 2500 shows as 2,500 and 1234567 as 1,234,567.
    /// </summary>
    private void SetPriceText(int freemium, int premium)
    {
        // Both icons are hidden first so a previous selection's currency never stays visible.
        _priceText.text = string.Empty;
        _currencySpritePremium.renderer.enabled = false;
        _currencySpriteFreemium.renderer.enabled = false;
        if (premium > 0)
        {
            _priceText.text = string.Format("{0:#,###,###.##}", premium);
            _currencySpritePremium.renderer.enabled = true;
        }
        else if(freemium > 0)
        {
            _priceText.text = string.Format("{0:#,###,###.##}", freemium);
            _currencySpriteFreemium.renderer.enabled = true;
        }
    }

    /// <summary>
    /// Sends the session summary only if Refresh ran at least once. didEnable is removed first so
    /// it is not sent as a parameter, leaving made purchase and menu.
    /// </summary>
    void OnDestroy()
    {
        if (_flurryLog["didEnable"] == true.ToString())
        {
            _flurryLog.Remove("didEnable");
            FlurryLoggingManager.Instance.LogEvent("Fortress Upgrade Menu Accessed", _flurryLog);
        }
    }

    /// <summary>
    /// Maps a slot index 0-5 back to its selection method, matching the _currentFortress values
    /// those methods set; any other value does nothing.
    /// </summary>
    private void SelectFortress(int level)
    {
        switch (level)
        {
            case 0:
                {
                    SelectFortress1();
                }
                break;
            case 1:
                {
                    SelectFortress2();
                }
                break;
            case 2:
                {
                    SelectFortress3();
                }
                break;
            case 3:
                {
                    SelectFortress4();
                }
                break;
            case 4:
                {
                    SelectFortress5A();
                }
                break;
            case 5:
                {
                    SelectFortress5B();
                }
                break;
        }
    }

    /// <summary>
    /// Overwrites rather than appends, which lets each selection reset the description before
    /// adding its own action line.
    /// </summary>
    private void SetTextMeshes(List<TextMesh> textMeshes, string text)
    {
        foreach (TextMesh textMesh in textMeshes)
        {
            textMesh.text = text;
        }
    }

    /// <summary>
    /// Slot 1 covers levels 0 to 4, each a health upgrade priced at index level of the cost arrays;
    /// level 3 charges FreemiumCosts[3] and PremiumCosts[3]. From level 5 on the slot is finished
    /// and shows no price. If the tower is missing or has no talents, texts, price and button keep
    /// whatever the previous selection left.
    /// </summary>
    private void SelectFortress1()
    {
        _canBuySelection = false;

        Tower tower = TowerInfo.Instance.GetTower(TowerName.Fortress01);

        int currentFortress = DataManager.Instance.FortressLevel;

        _currentFortress = 0;

        if (tower != null)
        {
            if (tower.TalentTreeA.Count > 0)
            {
                TowerTalent talent = tower.TalentTreeA[0];

                // The description is reset to the tower text here so the action line appended
                // below replaces, rather than stacks onto, the previous one.
                SetTextMeshes(_fortressTitleTextMesh, tower.TowerTitle.ToUpper());
                SetTextMeshes(_descriptionText, tower.TowerDescription.ToUpper());

                if (currentFortress < 5)
                {
                    _buyButton.enable();

                    foreach (TextMesh textMesh in _descriptionText)
                    {
                        textMesh.text += "\nUPGRADE HEALTH";
                    }

                    _currentFreemiumPrice = talent.FreemiumCosts[currentFortress];
                    _currentPremiumPrice = talent.PremiumCosts[currentFortress];

                    SetPriceText(talent.FreemiumCosts[currentFortress], talent.PremiumCosts[currentFortress]);
                    _canBuySelection = true;
              
                }
                else
                {
                    _buyButton.disable();
                    SetPriceText(0, 0);
                }
            }
        }

        // The highlight moves even when the tower lookup fails.
        _highlightTransform.localPosition = _highlightLocations[0];
    }

    /// <summary>
    /// Slot 2 owns levels 5 to 10: level 5 is the unlock and 6 to 10 are health upgrades. The cost
    /// index is level minus 5, so level 5 uses index 0 and level 8 index 3. Below 5 the slot is
    /// still locked, and at 11 or above it is complete; both cases show no price and disable the
    /// button.
    /// </summary>
    private void SelectFortress2()
    {
        _canBuySelection = false;

        Tower tower = TowerInfo.Instance.GetTower(TowerName.Fortress02);

        int currentFortress = DataManager.Instance.FortressLevel;

        _currentFortress = 1;

        if (tower != null)
        {
            if (tower.TalentTreeA.Count > 0)
            {
                TowerTalent talent = tower.TalentTreeA[0];

                SetTextMeshes(_fortressTitleTextMesh, tower.TowerTitle.ToUpper());
                SetTextMeshes(_descriptionText, tower.TowerDescription.ToUpper());

                if (currentFortress >= 5 && currentFortress < 11)
                {
                    _buyButton.enable();

                    if (currentFortress == 5)
                    {
                        foreach (TextMesh textMesh in _descriptionText)
                        {
                            textMesh.text += "\nUNLOCK THIS FORTRESS";
                        }              
                    }
                    else
                    {
                        foreach (TextMesh textMesh in _descriptionText)
                        {
                            textMesh.text += "\nUPGRADE HEALTH";
                        }
                    }

                    _currentFreemiumPrice = talent.FreemiumCosts[currentFortress - 5];
                    _currentPremiumPrice = talent.PremiumCosts[currentFortress - 5];

                    SetPriceText(_currentFreemiumPrice, _currentPremiumPrice);

                    _canBuySelection = true;
                }
                else if (currentFortress >= 11)
                {
                    _buyButton.disable();
                    SetPriceText(0, 0);
                }
                else if (currentFortress < 5)
                {
                    _buyButton.disable();
                    SetPriceText(0, 0);
                }
            }
        }

        _highlightTransform.localPosition = _highlightLocations[1];
    }

    /// <summary>
    /// Same pattern as slot 2 shifted by six: levels 11 (unlock) to 16, cost index level minus 11,
    /// so level 14 uses index 3.
    /// </summary>
    private void SelectFortress3()
    {
        _canBuySelection = false;

        Tower tower = TowerInfo.Instance.GetTower(TowerName.Fortress03);

        int currentFortress = DataManager.Instance.FortressLevel;

        _currentFortress = 2;

        if (tower != null)
        {
            if (tower.TalentTreeA.Count > 0)
            {
                TowerTalent talent = tower.TalentTreeA[0];

                SetTextMeshes(_fortressTitleTextMesh, tower.TowerTitle.ToUpper());
                SetTextMeshes(_descriptionText, tower.TowerDescription.ToUpper());

                if (currentFortress >= 11 && currentFortress < 17)
                {
                    _buyButton.enable();

                    if (currentFortress == 11)
                    {
                        foreach (TextMesh textMesh in _descriptionText)
                        {
                            textMesh.text += "\nUNLOCK THIS FORTRESS";
                        }
                    }
                    else
                    {
                        foreach (TextMesh textMesh in _descriptionText)
                        {
                            textMesh.text += "\nUPGRADE HEALTH";
                        }
                    }

                    _currentFreemiumPrice = talent.FreemiumCosts[currentFortress - 11];
                    _currentPremiumPrice = talent.PremiumCosts[currentFortress - 11];

                    SetPriceText(_currentFreemiumPrice, _currentPremiumPrice);

                    _canBuySelection = true;
                }
                else if (currentFortress >= 17)
                {
                    _buyButton.disable();
                    SetPriceText(0, 0);
                }
                else if (currentFortress < 11)
                {
                    _buyButton.disable();
                    SetPriceText(0, 0);
                }
            }
        }

        _highlightTransform.localPosition = _highlightLocations[2];
    }

    /// <summary>
    /// Levels 17 (unlock) to 22, cost index level minus 17; reaching 23 opens the choice between
    /// slots 5A and 5B.
    /// </summary>
    private void SelectFortress4()
    {
        _canBuySelection = false;

        Tower tower = TowerInfo.Instance.GetTower(TowerName.Fortress04);

        int currentFortress = DataManager.Instance.FortressLevel;

        _currentFortress = 3;

        if (tower != null)
        {
            if (tower.TalentTreeA.Count > 0)
            {
                TowerTalent talent = tower.TalentTreeA[0];

                SetTextMeshes(_fortressTitleTextMesh, tower.TowerTitle.ToUpper());
                SetTextMeshes(_descriptionText, tower.TowerDescription.ToUpper());

                if (currentFortress >= 17 && currentFortress < 23)
                {
                    _buyButton.enable();

                    if (currentFortress == 17)
                    {
                        foreach (TextMesh textMesh in _descriptionText)
                        {
                            textMesh.text += "\nUNLOCK THIS FORTRESS";
                        }
                    }
                    else
                    {
                        foreach (TextMesh textMesh in _descriptionText)
                        {
                            textMesh.text += "\nUPGRADE HEALTH";
                        }
                    }

                    _currentFreemiumPrice = talent.FreemiumCosts[currentFortress - 17];
                    _currentPremiumPrice = talent.PremiumCosts[currentFortress - 17];

                    SetPriceText(_currentFreemiumPrice, _currentPremiumPrice);

                    _canBuySelection = true;
                }
                else if (currentFortress >= 23)
                {
                    _buyButton.disable();
                    SetPriceText(0, 0);
                }
                else if (currentFortress < 17)
                {
                    _buyButton.disable();
                    SetPriceText(0, 0);
                }
            }
        }

        _highlightTransform.localPosition = _highlightLocations[3];
    }

    /// <summary>
    /// Slot 5A is one of two branches entered from level 23. Level 23 offers the unlock at cost
    /// index 0; buying it jumps to 25. Levels 25 to 29 are upgrades at index level minus 24, so 25
    /// uses index 1 and 29 index 5. Level 40, the finished 5B branch, offers a premium-only switch
    /// priced by FortressSwitchPremiumCost. Level 30 and all other unmatched levels fall to the
    /// final else and show nothing.
    /// </summary>
    private void SelectFortress5A()
    {
        Tower tower = TowerInfo.Instance.GetTower(TowerName.Fortress05);

        int currentFortress = DataManager.Instance.FortressLevel;

        _canBuySelection = false;

        _currentFortress = 4;
        // Here the highlight is placed before the tower lookup, so it moves whatever the lookup
        // returns.
        _highlightTransform.localPosition = _highlightLocations[4];

        if (tower != null)
        {
            if (tower.TalentTreeA.Count > 0)
            {
                TowerTalent talent = tower.TalentTreeA[0];

                SetTextMeshes(_fortressTitleTextMesh, tower.TowerTitle.ToUpper());
                SetTextMeshes(_descriptionText, tower.TowerDescription.ToUpper());

                if (currentFortress == 23)
                {
                    _buyButton.enable();
                    foreach (TextMesh textMesh in _descriptionText)
                    {
                        textMesh.text += "\nUNLOCK THIS FORTRESS";
                    }

                    _canBuySelection = true;

                    _currentFreemiumPrice = talent.FreemiumCosts[0];
                    _currentPremiumPrice = talent.PremiumCosts[0];

                    SetPriceText(_currentFreemiumPrice, _currentPremiumPrice);
                }
                else if (currentFortress >= 25 && currentFortress < 30)
                {
                    _buyButton.enable();

                    foreach (TextMesh textMesh in _descriptionText)
                    {
                        textMesh.text += "\nUPGRADE HEALTH";
                    }

                    // Example: level 27 gives index 3.
                    int newFort = currentFortress - 24;

                    _canBuySelection = true;

                    _currentFreemiumPrice = talent.FreemiumCosts[newFort];
                    _currentPremiumPrice = talent.PremiumCosts[newFort];

                    SetPriceText(_currentFreemiumPrice, _currentPremiumPrice);
                }
                else if (currentFortress == 40)
                {
                    _buyButton.enable();
                    foreach (TextMesh textMesh in _descriptionText)
                    {
                        textMesh.text += "\nSWITCH TO CHAOS STEEL";
                    }

                    _canBuySelection = true;

                    // Freemium is zeroed so SetPriceText shows the premium switch price and Spend
                    // is charged only in premium.
                    _currentFreemiumPrice = 0;
                    _currentPremiumPrice = DataManager.Instance.FortressSwitchPremiumCost();
                    SetPriceText(_currentFreemiumPrice, _currentPremiumPrice);
                }
                else if (currentFortress < 23)
                {
                    _buyButton.disable();
                    SetPriceText(0, 0);
                }
                else
                {
                    _buyButton.disable();
                    SetPriceText(0, 0);
                }
            }
        }
    }

    /// <summary>
    /// Mirror of 5A for the other branch. The unlock at 23 jumps to 35, and upgrades at 35 to 39
    /// use index level minus 34, so 35 uses 1 and 39 uses 5. Level 30, the finished 5A branch,
    /// offers the premium-only switch, and level 40 falls to the final else with no price.
    /// </summary>
    private void SelectFortress5B()
    {
        Tower tower = TowerInfo.Instance.GetTower(TowerName.Fortress06);

        int currentFortress = DataManager.Instance.FortressLevel;

        _canBuySelection = false;

        _currentFortress = 5;

        _highlightTransform.localPosition = _highlightLocations[5];
        if (tower != null)
        {
            if (tower.TalentTreeA.Count > 0)
            {
                TowerTalent talent = tower.TalentTreeA[0];

                SetTextMeshes(_fortressTitleTextMesh, tower.TowerTitle.ToUpper());
                SetTextMeshes(_descriptionText, tower.TowerDescription.ToUpper());

                if (currentFortress == 23)
                {
                    _buyButton.enable();
                    foreach (TextMesh textMesh in _descriptionText)
                    {
                        textMesh.text += "\nUNLOCK THIS FORTRESS";
                    }

                    _canBuySelection = true;

                    _currentFreemiumPrice = talent.FreemiumCosts[0];
                    _currentPremiumPrice = talent.PremiumCosts[0];

                    SetPriceText(_currentFreemiumPrice, _currentPremiumPrice);
                }
                else if (currentFortress >= 35 && currentFortress < 40)
                {
                    _buyButton.enable();
                    int newFort = currentFortress - 34;
                    foreach (TextMesh textMesh in _descriptionText)
                    {
                        textMesh.text += "\nUPGRADE HEALTH";
                    }

                    _canBuySelection = true;

                    _currentFreemiumPrice = talent.FreemiumCosts[newFort];
                    _currentPremiumPrice = talent.PremiumCosts[newFort];

                    SetPriceText(_currentFreemiumPrice, _currentPremiumPrice);
                }
                else if (currentFortress == 30)
                {
                    _buyButton.enable();
                    foreach (TextMesh textMesh in _descriptionText)
                    {
                        textMesh.text += "\nSWITCH TO TEMPORAL STEEL";
                    }

                    _canBuySelection = true;

                    _currentFreemiumPrice = 0;
                    _currentPremiumPrice = DataManager.Instance.FortressSwitchPremiumCost();
                    SetPriceText(_currentFreemiumPrice, _currentPremiumPrice);
                }
                else if (currentFortress < 23)
                {
                    _buyButton.disable();
                    SetPriceText(0, 0);
                }
                else
                {
                    _buyButton.disable();
                    SetPriceText(0, 0);
                }
            }
        }
    }

    /// <summary>
    /// Chooses which slot to show after Refresh or a purchase. At the finished branch levels 30 and
    /// 40 it offers the switch to the other branch. Otherwise it picks the highest tier whose
    /// overlay is off, checking 5B before 5A; at level 23, where both are off, 5B is shown first.
    /// If every overlay is on, slot 1 is shown.
    /// </summary>
    private void SelectNextPurchase()
    {
        if (DataManager.Instance.FortressLevel == 30)
        {
            SelectFortress5B();
        }
        else if (DataManager.Instance.FortressLevel == 40)
        {
            SelectFortress5A();
        }
        else if (!_tierDarkness[4].enabled)
        {
            SelectFortress5B();
        }
        else if (!_tierDarkness[3].enabled)
        {
            SelectFortress5A();
        }
        else if (!_tierDarkness[2].enabled)
        {
            SelectFortress4();
        }
        else if (!_tierDarkness[1].enabled)
        {
            SelectFortress3();
        }
        else if (!_tierDarkness[0].enabled)
        {
            SelectFortress2();
        }
        else
        {
            SelectFortress1();
        }
    }

    /// <summary>
    /// Public entry that marks the session for the OnDestroy summary, then updates overlays before
    /// choosing the selection, since SelectNextPurchase reads the overlay flags.
    /// </summary>
    public void Refresh()
    {
        _flurryLog["didEnable"] = true.ToString();
        _titleText.text = _fortressTitleText;
        RefreshTierDark();
        SelectNextPurchase();
    }

    /// <summary>
    /// Overlays 0-2 are only ever switched off here, never back on. Overlays 3 and 4 are
    /// re-darkened per branch: level 27 leaves 5A lit and darkens 5B, level 37 the reverse, and at
    /// 30 or 40 both are lit so the switch is reachable.
    /// </summary>
    private void RefreshTierDark()
    {
        if (DataManager.Instance.FortressLevel >= 5)
        {
            _tierDarkness[0].enabled = false;
        }

        if (DataManager.Instance.FortressLevel >= 11)
        {
            _tierDarkness[1].enabled = false;
        }

        if (DataManager.Instance.FortressLevel >= 17)
        {
            _tierDarkness[2].enabled = false;
        }

        // Level 23 lights both branches so either can be unlocked; the checks below darken the
        // branch not taken.
        if (DataManager.Instance.FortressLevel >= 23)
        {
            _tierDarkness[3].enabled = false;
            _tierDarkness[4].enabled = false;
        }

        if (DataManager.Instance.FortressLevel >= 25 &&
            DataManager.Instance.FortressLevel <= 30)
        {
            _tierDarkness[4].enabled = true;
        }

        if (DataManager.Instance.FortressLevel >= 35 &&
            DataManager.Instance.FortressLevel <= 40)
        {
            _tierDarkness[3].enabled = true;
        }

        // Runs last so it overrides the two branch checks above for 30 and 40, which both fall
        // inside those ranges.
        if (DataManager.Instance.FortressLevel == 30 ||
            DataManager.Instance.FortressLevel == 40)
        {
            _tierDarkness[3].enabled = false;
            _tierDarkness[4].enabled = false;
        }
    }

    /// <summary>
    /// Buys the current selection when the buy button is released. After a successful Spend, a
    /// level below 23 increments, and at 23 it jumps to 25 for 5A or 35 for 5B. Levels 25-29 and
    /// 35-39 increment, while 30 becomes 40 and 40 becomes 30 as the branch switch. The new level
    /// is saved, logged, and then the UI is rebuilt.
    /// </summary>
    public void ButtonUnpressed(string buttonName)
	{
        if (buttonName == "BuyButton")
        {

            Dictionary<string, string> eventParams = new Dictionary<string, string>();
            eventParams.Add("menu name", "Fortress Upgrade Menu");
            eventParams.Add("button name", buttonName);
            FlurryLoggingManager.Instance.LogEvent("ButtonPress", eventParams);

            // Captured before the level changes so the analytics event reports the level the
            // purchase was made from.
            int startFort = DataManager.Instance.FortressLevel;
            if (_canBuySelection)
            {             
                // Level, save and UI change only when Spend returns true.
                if (PlayerController.Instance.Spend(_currentFreemiumPrice, _currentPremiumPrice, true))
                {
                    _flurryLog["made purchase"] = true.ToString();

                    // Each slot index awards its own achievement id on every successful purchase
                    // in that slot.
                    switch (_currentFortress)
                    {
                        case 0:
                            {
                                GameAchievementManager.Instance.AwardAchievement("F32");
                            }
                            break;
                        case 1:
                            {
                                GameAchievementManager.Instance.AwardAchievement("F33");
                            }
                            break;
                        case 2:
                            {
                                GameAchievementManager.Instance.AwardAchievement("F34");
                            }
                            break;
                        case 3:
                            {
                                GameAchievementManager.Instance.AwardAchievement("F35");
                            }
                            break;
                        case 4:
                            {
                                GameAchievementManager.Instance.AwardAchievement("F36");
                            }
                            break;
                        case 5:
                            {
                                GameAchievementManager.Instance.AwardAchievement("F37");
                            }
                            break;
                    }

                    if (DataManager.Instance.FortressLevel < 23)
                    {
                        DataManager.Instance.FortressLevel += 1;
                    }
                    else if (DataManager.Instance.FortressLevel == 23)
                    {
                        // Only slots 4 and 5 can be buyable at level 23, because slots 1-4 require
                        // lower levels, so this picks one of the two jumps.
                        if (_currentFortress == 4)
                        {
                            DataManager.Instance.FortressLevel = 25;
                        }
                        else if (_currentFortress == 5)
                        {
                            DataManager.Instance.FortressLevel = 35;
                        }
                    }
                    else if (DataManager.Instance.FortressLevel >= 25 &&
                        DataManager.Instance.FortressLevel < 30)
                    {
                        DataManager.Instance.FortressLevel += 1;
                    }
                    else if (DataManager.Instance.FortressLevel >= 35 &&
                        DataManager.Instance.FortressLevel < 40)
                    {
                        DataManager.Instance.FortressLevel += 1;
                    }
                    else if (DataManager.Instance.FortressLevel == 30)
                    {
                        // Switching from finished 5A lands directly on finished 5B, not at the 5B
                        // unlock; the next branch does the reverse.
                        DataManager.Instance.FortressLevel = 40;
                    }
                    else if (DataManager.Instance.FortressLevel == 40)
                    {
                        DataManager.Instance.FortressLevel = 30;
                    }
      
                    // The new level is persisted before the menu is rebuilt.
                    LoginManager.Instance.SaveUserCustomData();

                    Dictionary<string, string> flurryParams = new Dictionary<string, string>();
                    flurryParams.Add("freemium price", _currentFreemiumPrice.ToString());
                    flurryParams.Add("premium price", _currentPremiumPrice.ToString());
                    // The first title mesh still holds the title of the slot just bought, since
                    // the selection is rebuilt only afterwards.
                    flurryParams.Add("upgrade title", _fortressTitleTextMesh[0].text);
                    flurryParams.Add("fortress level", startFort.ToString());

                    FlurryLoggingManager.Instance.LogEvent("Bought Fotress Upgrade", flurryParams);
                    
                    // Cleared so a second press cannot repeat the purchase unless the rebuilt
                    // selection is buyable again.
                    _canBuySelection = false;
                    // Re-selects the bought slot, then updates the overlays, and
                    // SelectNextPurchase picks the final slot and highlight. RefreshTierDark must
                    // come before SelectNextPurchase because it reads the overlay flags.
                    SelectFortress(_currentFortress);
                    RefreshTierDark();
                    SelectNextPurchase();

                    AudioController.Instance.PlayCachedSound("sfx_menu_buy", 0.1f);
                }
            }
        }
    }
    /// <summary>
    /// Every press is logged, then only the six slot names change the selection; other names, the
    /// buy button included, produce just the log event.
    /// </summary>
    public void ButtonPressed(string buttonName)
	{
        Dictionary<string, string> eventParams = new Dictionary<string, string>();
        eventParams.Add("menu name", "Fortress Upgrade Menu");
        eventParams.Add("button name", buttonName);

        FlurryLoggingManager.Instance.LogEvent("ButtonPress", eventParams);

        switch (buttonName)
        {
            case "FortressLevel01":
                {
                    SelectFortress1();
                }
                break;
            case "FortressLevel02":
                {
                    SelectFortress2();
                }
                break;
            case "FortressLevel03":
                {
                    SelectFortress3();
                }
                break;
            case "FortressLevel04":
                {
                    SelectFortress4();
                }
                break;
            case "FortressLevel05A":
                {
                    SelectFortress5A();
                }
                break;
            case "FortressLevel05B":
                {
                    SelectFortress5B();
                }
                break;
        }
	}
}
