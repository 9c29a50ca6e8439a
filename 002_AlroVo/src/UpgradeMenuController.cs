/*
 * Runs a tower upgrade menu with a carousel of towers from TowerInfo and six selectable slots: the
 * tower itself (selection -1) and talents A1, A2, B1, B2 and premium (0 to 4). Each talent slot's
 * level is read from DataManager.SavedUpgradeData, keyed by the tower. Button names routed through
 * ButtonPressed select a tower or a slot, which rewrites the title, description and price, the buy
 * button state, the highlight position and the padlocks. Buy then spends currency through
 * PlayerController and either unlocks the tower or raises the stored level. The padlock renderers'
 * enabled flags double as lock state read by selection and buying, so SetupLocks must run after
 * any data change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeMenuController : IButtonListener
{
    [SerializeField]
    private GUIButton _buyButton;

    [SerializeField]
    private TextMesh _currentTowerText;

    [SerializeField]
    private List<TextMesh> _currentTalentDescriptionText;

    [SerializeField]
    private List<TextMesh> _currentTalentTitleText;

    [SerializeField]
    private TextMesh _currentTalentPriceText;

    [SerializeField]
    private TextMesh _talentLevelTextA1;

    [SerializeField]
    private TextMesh _talentLevelTextA2;

    [SerializeField]
    private TextMesh _talentLevelTextB1;

    [SerializeField]
    private TextMesh _talentLevelTextB2;

    [SerializeField]
    private Transform _selectionTransform;
    
    [SerializeField]
    private Renderer _towerLock;

    [SerializeField]
    private List<Renderer> _padlocks;

    [SerializeField]
    private List<Renderer> _stars;

    [SerializeField]
    private List<tk2dAnimatedSprite> _icons;

    [SerializeField]
    private Vector3 _towerBoxLocation;

    [SerializeField]
    private Vector3 _towerHighlightLocation;

    [SerializeField]
    private Vector3 _talentA1Location;

    [SerializeField]
    private Vector3 _talentA2Location;

    [SerializeField]
    private Vector3 _talentB1Location;

    [SerializeField]
    private Vector3 _talentB2Location;

    [SerializeField]
    private Vector3 _talentPremiumLocation;

    [SerializeField]
    private int _visualLevelOffset;

    [SerializeField]
    private PreGameMenuController _preGameMenu;

    [SerializeField]
    private Renderer _salesRibbonRenderer;

    [SerializeField]
    private tk2dSprite _currencySpriteFreemium;

    [SerializeField]
    private tk2dSprite _currencySpritePremium;

    [SerializeField]
    private List<WrappedTextMesh> _descriptionWrapper;

    /// <summary>
    /// Tower on display; stays null until Start finds at least one tower, and ButtonPressed
    /// dereferences it without a check.
    /// </summary>
    private Tower _currentTower;

    private List<Tower> _towers;

    /// <summary>
    /// Level list for the current tower, read from SavedUpgradeData in SelectTower: entries 0 to 3
    /// are talent levels A1, A2, B1, B2 (capped at 5), and entry 4 is above 0 once the premium
    /// talent is bought.
    /// </summary>
    private List<int> _currentTalentData;

    private GameObject _currentTowerBox;

    /// <summary>
    /// Index into _towers; NextTower and PreviousTower wrap it around both ends.
    /// </summary>
    private int _currentTowerIndex;

    /// <summary>
    /// -1 means the tower slot is selected, 0 to 4 a talent slot; it also indexes _padlocks and the
    /// level list, so those must keep the same slot order.
    /// </summary>
    private int _currentTalentSelection;

    /// <summary>
    /// Talent definition behind the selected slot; null for the premium slot and for slots whose
    /// talent tree has no entry, which makes Buy return without spending.
    /// </summary>
    private TowerTalent _currentTalent;

    /// <summary>
    /// Cached owned tower names; BuyTower refetches it after a purchase so the lock and price logic
    /// sees the new tower.
    /// </summary>
    private List<TowerName> _listOfOwnedTowers;

    private event Action _towerBoughtEvent;

    /// <summary>
    /// Analytics parameters collected over the menu's life; values are bool.ToString() strings
    /// ("True"/"False") and are sent once from OnDestroy.
    /// </summary>
    private Dictionary<string, string> _flurryLog = new Dictionary<string, string>();

    public event Action TowerBoughtEvent
    {
        add
        {
            _towerBoughtEvent += value;
        }
        remove
        {
            _towerBoughtEvent -= value;
        }
    }

    private void Awake()
    {
        // Keys are seeded here so later indexer writes and the lookup in OnDestroy find them.
        _flurryLog.Add("made purchase", false.ToString());
        _flurryLog.Add("menu", "tower upgrade menu");
        _flurryLog.Add("didEnable", false.ToString());
    }

    private void Start()
    {
        // Start only picks the tower at index 0; the texts, icons and locks are not drawn until
        // SelectTower runs, for example through Refresh.
        _towers = TowerInfo.Instance.GetUpgradeMenuTowers();

        _listOfOwnedTowers = DataManager.Instance.GetUnlockedTowerNames();
        
        if (_towers.Count > 0)
        {
            _currentTower = _towers[_currentTowerIndex];
        }
    }

    /// <summary>
    /// Shows up to three stars from the sum of all five stored entries: 5 or more lights one, 10 or
    /// more two, and 21 or more three. Four talents capped at 5 plus a premium of 1 make 21, so the
    /// third star needs everything bought. Example: [5,5,0,0,1] sums to 11, giving two stars.
    /// </summary>
    private void SetupStars()
    {
        if (_currentTower != null)
        {
            foreach (Renderer star in _stars)
            {
                star.enabled = false;
            }

            Dictionary<TowerName, List<int>> savedUpgradeData = DataManager.Instance.SavedUpgradeData;
            // The tower must have an entry in SavedUpgradeData, or the dictionary indexer throws.
            List<int> currentData = savedUpgradeData[_currentTower.TowerNameEnum];

            int totalUpgrades = 0;
            foreach(int i in currentData)
            {
                totalUpgrades += i;
            }

            if (totalUpgrades >= 5)
            {
                _stars[0].enabled = true;
            }

            if (totalUpgrades >= 10)
            {
                _stars[1].enabled = true;
            }

            if (totalUpgrades >= 21)
            {
                _stars[2].enabled = true;
            }
        }
    }

    /// <summary>
    /// Icon slots 0 and 1 follow talent tree A, 2 and 3 tree B, and 4 the premium talent. An empty
    /// icon name or a missing talent skips the Play call, so that sprite keeps whatever animation
    /// it last had.
    /// </summary>
    private void SetupIcons()
    {
        if (_currentTower != null)
        {
            if (_currentTower.TalentTreeA.Count > 0)
            {
                TowerTalent talent1 = _currentTower.TalentTreeA[0];
                if (talent1.TalentIcon.Length > 0)
                {
                    _icons[0].Play(talent1.TalentIcon);
                }
            }

            if (_currentTower.TalentTreeA.Count > 1)
            {
                TowerTalent talent2 = _currentTower.TalentTreeA[1];
                if (talent2.TalentIcon.Length > 0)
                {
                    _icons[1].Play(talent2.TalentIcon);
                }
            }

            if (_currentTower.TalentTreeB.Count > 0)
            {
                TowerTalent talent3 = _currentTower.TalentTreeB[0];
                if (talent3.TalentIcon.Length > 0)
                {
                    _icons[2].Play(talent3.TalentIcon);
                }
            }

            if (_currentTower.TalentTreeB.Count > 1)
            {
                TowerTalent talent4 = _currentTower.TalentTreeB[1];
                if (talent4.TalentIcon.Length > 0)
                {
                    _icons[3].Play(talent4.TalentIcon);
                }
            }

            if (_currentTower.PremoumTalentIcon.Length > 0)
            {
                _icons[4].Play(_currentTower.PremoumTalentIcon);
            }
        }
    }

    /// <summary>
    /// Recomputes stars and padlocks from saved data. It first locks all five slots, then returns
    /// early for an unowned tower with everything locked, showing the tower lock only when the
    /// tower cannot be bought. For an owned tower the slots are unlocked by the rules below.
    /// </summary>
    private void SetupLocks()
    {
        SetupStars();

        if (_currentTower != null)
        {
            Dictionary<TowerName, List<int>> savedUpgradeData = DataManager.Instance.SavedUpgradeData;
            List<int> currentData = savedUpgradeData[_currentTower.TowerNameEnum];

            // Every padlock starts enabled, so any slot not cleared by a rule below stays locked.
            foreach (Renderer padlock in _padlocks)
            {
                padlock.enabled = true;
            }

            if (_listOfOwnedTowers.Contains(_currentTower.TowerNameEnum) == false)
            {
                if (_currentTower.Purchasable == false)
                {
                    _towerLock.enabled = true;    
                }
                
                return;
            }

            // A1 and B1 are open for any owned tower.
            _towerLock.enabled = false;

            _padlocks[0].enabled = false;
            _padlocks[2].enabled = false;
            if (currentData[4] > 0)
            {
                _padlocks[0].enabled = false;
                _padlocks[2].enabled = false;
            }

            if (currentData[0] > 0)
            {
                _padlocks[0].enabled = false;
            }

            if (currentData[2] > 0)
            {
                _padlocks[2].enabled = false;
            }

            // A2 opens while its level is below A1's, or once A2 is maxed. Example: [3,2,...]
            // opens A2; [2,2,...] keeps it locked until A1 reaches 3.
            if (currentData[1] < currentData[0] || currentData[1] >= 5)
            {
                _padlocks[1].enabled = false;
            }

            // B2 opens while its level is below B1's, or once B1 (entry 2) reaches 5. Example:
            // [.., .., 0, 0, 0] keeps B2 locked.
            if (currentData[3] < currentData[2] || currentData[2] >= 5)
            {
                _padlocks[3].enabled = false;
            }

            // Premium opens only when both A2 and B2 are at level 5.
            if (currentData[1] >= 5 && currentData[3] >= 5)
            {
                _padlocks[4].enabled = false;
            }
        }
    }

    /// <summary>
    /// Moves forward through _towers with wraparound; with 3 towers, index 2 goes to 0. The move
    /// does nothing when the list is empty.
    /// </summary>
    private void NextTower()
    {
        if (_towers.Count > 0)
        {
            _currentTowerIndex++;
            if (_currentTowerIndex >= _towers.Count)
            {
                _currentTowerIndex = 0;
            }
                
            SelectTower(_towers[_currentTowerIndex]);

            // SelectTower leaves the tower slot selected; this then jumps to the first open,
            // unmaxed talent if the player owns the tower's label.
            SelectAvailableTalent();
        }
    }

    private void PreviousTower()
    {
        if (_towers.Count > 0)
        {
            // Going back from index 0 wraps to the last tower.
            _currentTowerIndex--;
            if (_currentTowerIndex < 0)
            {
                _currentTowerIndex = _towers.Count - 1;
            }

            SelectTower(_towers[_currentTowerIndex]);

            SelectAvailableTalent();
        }
    }

    /// <summary>
    /// Redraws the current tower from fresh saved data without moving the carousel.
    /// </summary>
    public void Refresh()
    {
        if (_currentTower != null)
        {
            SelectTower(_currentTower);
        }
    }

    /// <summary>
    /// Rebuilds the whole view for a tower. It resets analytics and the sales ribbon, stores the
    /// tower and its index, sets titles, loads the level list, moves the selection to the tower
    /// slot, plays icons, replaces the preview box, writes level labels and recomputes locks. If
    /// the tower is not in _towers, IndexOf gives -1 and the next NextTower moves to 0.
    /// </summary>
    public void SelectTower(Tower tower)
    {
        _flurryLog["didEnable"] = false.ToString();

        _salesRibbonRenderer.enabled = false;

        _currentTowerIndex = _towers.IndexOf(tower);
        _currentTower = tower;

        _currentTowerText.text = tower.TowerTitle.ToUpper();

        SetTextMeshes(_currentTalentTitleText, tower.TowerTitle.ToUpper());

        Dictionary<TowerName, List<int>> savedUpgradeData = DataManager.Instance.SavedUpgradeData;

        // Must be set before any SelectTalent* call, since those read levels through this field.
        _currentTalentData = savedUpgradeData[_currentTower.TowerNameEnum];

        SelectTowerPosition();

        SetupIcons();

        // The previous preview box is destroyed immediately, before the new one is instantiated
        // and placed at the same spot.
        if (_currentTowerBox != null)
        {
            DestroyImmediate(_currentTowerBox);
        }

        if (tower.BoxPrefabName.Length > 0)
        {
            // The prefab is loaded by name from Resources; the tower's BoxPrefabName must name a
            // loadable GameObject with a TowerBox component.
            GameObject towerPrefab = (GameObject)Instantiate(Resources.Load(tower.BoxPrefabName));
            _currentTowerBox = towerPrefab;
            _currentTowerBox.transform.parent = gameObject.transform;
            _currentTowerBox.transform.localPosition = _towerBoxLocation;

            TowerBox box = towerPrefab.GetComponent<TowerBox>();
            // The joule bar is hidden on the preview box.
            box.HideJouleBar();
        }

        PopulateLevels(DataManager.Instance.SavedUpgradeData[_currentTower.TowerNameEnum]);
        // Runs last so the padlocks reflect the levels just loaded; SelectAvailableTalent reads
        // these flags right after.
        SetupLocks();
    }

    /// <summary>
    /// Only acts when the player owns the tower's LabelId. It picks the first slot in the order A1,
    /// A2, B1, B2, premium that is unlocked and not maxed (talents below 5, premium below 1). If
    /// none qualifies, the tower slot stays selected.
    /// </summary>
    public void SelectAvailableTalent()
    {
        if (_currentTower != null && DataManager.Instance.GetOwnedLabelIds().Contains(_currentTower.LabelId))
        {
            if (_padlocks[0].enabled == false && _currentTalentData[0] < 5)
            {
                SelectTalentA1();
            }
            else if (_padlocks[1].enabled == false && _currentTalentData[1] < 5)
            {
                SelectTalentA2();
            }
            else if (_padlocks[2].enabled == false && _currentTalentData[2] < 5)
            {
                SelectTalentB1();
            }
            else if (_padlocks[3].enabled == false && _currentTalentData[3] < 5)
            {
                SelectTalentB2();
            }
            else if (_padlocks[4].enabled == false && _currentTalentData[4] < 1)
            {
                SelectPremiumTalent();
            }
        }
    }

    /// <summary>
    /// Writes labels for the four talent slots only; the premium entry has no label, and a shorter
    /// list skips the missing slots.
    /// </summary>
    private void PopulateLevels(List<int> levels)
    {
        if (levels.Count > 0)
        {
            PopulateLevel(_talentLevelTextA1, levels[0]);
        }

        if (levels.Count > 1)
        {
            PopulateLevel(_talentLevelTextA2, levels[1]);
        }

        if (levels.Count > 2)
        {
            PopulateLevel(_talentLevelTextB1, levels[2]);
        }

        if (levels.Count > 3)
        {
            PopulateLevel(_talentLevelTextB2, levels[3]);
        }
    }

    /// <summary>
    /// Level 5 or more shows "MAX"; otherwise "L" plus the level plus _visualLevelOffset, so with
    /// an offset of 1, level 2 reads "L3".
    /// </summary>
    private void PopulateLevel(TextMesh textmesh, int level)
    {
        if (level >= 5)
        {
            textmesh.text = "MAX";
        }
        else
        {
            textmesh.text = "L" + (level + _visualLevelOffset);
        }
    }

    private void SetTextMeshes(List<TextMesh> textMeshes, string text)
    {
        foreach (TextMesh mesh in textMeshes)
        {
            mesh.text = text;
        }
    }

    /// <summary>
    /// Selects the tower slot. An unowned purchasable tower shows its price and the sales ribbon
    /// and enables buying; an unowned unpurchasable tower shows the lock; an owned tower shows no
    /// price. Buying is disabled in both of the latter cases.
    /// </summary>
    private void SelectTowerPosition()
    {
        _currentTalentSelection = -1;

        _selectionTransform.localPosition = _towerHighlightLocation;

        if (_currentTower != null)
        {
            SetTextMeshes(_currentTalentDescriptionText, _currentTower.TowerDescription.ToUpper());

            if (_listOfOwnedTowers.Contains(_currentTower.TowerNameEnum) == false)
            {
                if(_currentTower.Purchasable == true)
                {
                    SetPriceText(0, 0);

                    _towerLock.enabled = false;
                    _salesRibbonRenderer.enabled = true;

                    SetPriceText(_currentTower.TowerFreemiumPrice, _currentTower.TowerPremiumPrice);
                    _buyButton.enable();
                }
                else
                {
                    SetPriceText(0, 0);

                    _towerLock.enabled = true;

                    _buyButton.disable();
                }                    
            }
            else
            {
                _buyButton.disable();
                SetPriceText(0, 0);
            }
        }
        
        // Description text changed above, so each wrapper recomputes its line breaks.
        foreach(WrappedTextMesh text in _descriptionWrapper)
        {
            text.CalculateTextWrap();
        }
    }

    /// <summary>
    /// Selects talent A1. The stored level doubles as the index of the next level's cost, so level
    /// 2 shows FreemiumCosts[2] and PremiumCosts[2]. When tree A is empty, the title, description
    /// and price are cleared.
    /// </summary>
    private void SelectTalentA1()
    {
        _currentTalentSelection = 0;

        if (_currentTower != null)
        {
            if (_currentTower.TalentTreeA.Count > 0)
            {
                int nextTalentLevel = _currentTalentData[0];

                TowerTalent talent1 = _currentTower.TalentTreeA[0];
                PopulateDescriptions(talent1, nextTalentLevel);
                _currentTalent = talent1;
            }
            else
            {
                _currentTalent = null;
                SetTextMeshes(_currentTalentTitleText, string.Empty);
                SetTextMeshes(_currentTalentDescriptionText, string.Empty);
                SetPriceText(0, 0);
            }

            // A locked or maxed slot disables buying. Otherwise buying is enabled when a next stat
            // level exists or no talent is defined; in all other cases the state
            // PopulateDescriptions left stands.
            if (_padlocks[0].enabled || _currentTalentData[0] >= 5)
            {
                _buyButton.disable();
            }
            else if (_currentTalent == null || _currentTalent.StatIncreases.Count > _currentTalentData[0])
            {
                _buyButton.enable();
            }
        }

        _selectionTransform.localPosition = _talentA1Location;

        // Padlocks and stars are refreshed after every talent selection.
        SetupLocks();
    }

    /// <summary>
    /// Same flow as SelectTalentA1 for tree A's second talent, stored at entry 1.
    /// </summary>
    private void SelectTalentA2()
    {
        _currentTalentSelection = 1;

        if (_currentTower != null)
        {
            if (_currentTower.TalentTreeA.Count > 1)
            {
                int nextTalentLevel = _currentTalentData[1];

                TowerTalent talent2 = _currentTower.TalentTreeA[1];
                PopulateDescriptions(talent2, nextTalentLevel);
                _currentTalent = talent2;
            }
            else
            {
                _currentTalent = null;
                SetTextMeshes(_currentTalentDescriptionText, string.Empty);
                SetPriceText(0, 0);
            }

            // Locked or maxed: price hidden and buying disabled.
            if (_padlocks[1].enabled || _currentTalentData[1] >= 5)
            {
                SetPriceText(0, 0);

                _buyButton.disable();
            }
            else if (_currentTalent == null || _currentTalent.StatIncreases.Count > _currentTalentData[1])
            {
                _buyButton.enable();
            }
        }

        _selectionTransform.localPosition = _talentA2Location;

        SetupLocks();
    }

    /// <summary>
    /// Same flow as SelectTalentA1 for tree B's first talent, stored at entry 2.
    /// </summary>
    private void SelectTalentB1()
    {
        _currentTalentSelection = 2;

        if (_currentTower != null)
        {
            if (_currentTower.TalentTreeB.Count > 0)
            {
                int nextTalentLevel = _currentTalentData[2];

                TowerTalent talent3 = _currentTower.TalentTreeB[0];
                PopulateDescriptions(talent3, nextTalentLevel);
                _currentTalent = talent3;
            }
            else
            {
                _currentTalent = null;
                SetTextMeshes(_currentTalentDescriptionText, string.Empty);
                SetPriceText(0, 0);
            }

            if (_padlocks[2].enabled || _currentTalentData[2] >= 5)
            {
                _buyButton.disable();
            }
            else if (_currentTalent == null || _currentTalent.StatIncreases.Count > _currentTalentData[2])
            {
                _buyButton.enable();
            }
        }

        _selectionTransform.localPosition = _talentB1Location;

        SetupLocks();
    }

    /// <summary>
    /// Same flow as SelectTalentA2 for tree B's second talent, stored at entry 3.
    /// </summary>
    private void SelectTalentB2()
    {
        _currentTalentSelection = 3;

        if (_currentTower != null)
        {
            if (_currentTower.TalentTreeB.Count > 1)
            {
                int nextTalentLevel = _currentTalentData[3];

                TowerTalent talent4 = _currentTower.TalentTreeB[1];
                PopulateDescriptions(talent4, nextTalentLevel);
                _currentTalent = talent4;
            }
            else
            {
                _currentTalent = null;
                SetTextMeshes(_currentTalentDescriptionText, string.Empty);
                SetPriceText(0, 0);
            }

            if (_padlocks[3].enabled || _currentTalentData[3] >= 5)
            {
                SetPriceText(0, 0);

                _buyButton.disable();
            }
            else if (_currentTalent == null || _currentTalent.StatIncreases.Count > _currentTalentData[3])
            {
                _buyButton.enable();
            }
        }

        _selectionTransform.localPosition = _talentB2Location;

        SetupLocks();
    }

    /// <summary>
    /// Selects the premium slot. _currentTalent is cleared, so Buy charges Tower.PremiumTalentCost
    /// instead of a talent cost list.
    /// </summary>
    private void SelectPremiumTalent()
    {
        _currentTalentSelection = 4;

        _currentTalent = null;

        if (_currentTower != null)
        {
            SetTextMeshes(_currentTalentTitleText, "SPECIAL");
            SetTextMeshes(_currentTalentDescriptionText, _currentTower.PremiumTalentDescription.ToUpper());
            
            foreach(WrappedTextMesh text in _descriptionWrapper)
            {
                text.CalculateTextWrap();
            }

            // A non-zero entry 4 means the premium talent is already owned, so there is nothing
            // left to buy.
            if (_currentTalentData[_currentTalentSelection] > 0)
            {
                SetPriceText(0, 0);

                _buyButton.disable();
            }
            else
            {
                SetPriceText(0, _currentTower.PremiumTalentCost);

                // Even when not owned, the price and button are shown only while SetupLocks has
                // cleared padlock 4 (A2 and B2 both at 5).
                if (_padlocks[4].enabled == false)
                {
                    _buyButton.enable();
                }
                else
                {
                    _buyButton.disable();
                    SetPriceText(0, 0);
                }
            }
        }

        _selectionTransform.localPosition = _talentPremiumLocation;

        SetupLocks();
    }

    /// <summary>
    /// Shows at most one price with its currency sprite; premium wins when both are positive, and
    /// zero for both leaves empty text with no sprite. The format groups thousands, so 12500 prints
    /// "12,500".
    /// </summary>
    private void SetPriceText(int freemium, int premium)
    {
        _currentTalentPriceText.text = string.Empty;
        _currencySpritePremium.renderer.enabled = false;
        _currencySpriteFreemium.renderer.enabled = false;

        if (premium > 0)
        {
            _currentTalentPriceText.text = string.Format("{0:#,###,###.##}", premium);
            _currencySpritePremium.renderer.enabled = true;
        }
        else if (freemium > 0)
        {
            _currentTalentPriceText.text = string.Format("{0:#,###,###.##}", freemium);
            _currencySpriteFreemium.renderer.enabled = true;
        }
    }

    /// <summary>
    /// Fills the price and titled description for a talent at a given next level. Buying is enabled
    /// first and then disabled again when StatIncreases has no entry at that level. Costs missing
    /// from either list count as 0.
    /// </summary>
    private void PopulateDescriptions(TowerTalent talent, int nextLevel)
    {
        int freemiumCost = 0;
        int premiumCost = 0;

        string descriptionText = talent.Description.ToUpper();

        _buyButton.enable();

        // A cost list shorter than nextLevel + 1 leaves that currency at 0, which hides it in
        // SetPriceText.
        if (talent.FreemiumCosts.Count > nextLevel)
        {
            freemiumCost = talent.FreemiumCosts[nextLevel];
        }

        if (talent.PremiumCosts.Count > nextLevel)
        {
            premiumCost = talent.PremiumCosts[nextLevel];
        }

        SetPriceText(freemiumCost, premiumCost);

        if (talent.StatIncreases.Count > nextLevel)
        {

        }
        else
        {
            _buyButton.disable();
            SetPriceText(0, 0);
        }

        SetTextMeshes(_currentTalentDescriptionText, descriptionText.ToUpper());

        // Title suffix like " L4" for next level 3 with offset 1; dropped once the level reaches
        // 5.
        string levelString = " L" + (nextLevel + _visualLevelOffset).ToString();
        if (nextLevel >= 5)
        {
            levelString = string.Empty;   
        }

        SetTextMeshes(_currentTalentTitleText, talent.Title.ToUpper() + levelString);

        foreach (WrappedTextMesh text in _descriptionWrapper)
        {
            text.CalculateTextWrap();
        }
    }

    /// <summary>
    /// Analytics are sent only when didEnable reads "True", and that key is removed first so it is
    /// not among the sent parameters.
    /// </summary>
    private void OnDestroy()
    {
        if (_flurryLog["didEnable"] == true.ToString())
        {
            _flurryLog.Remove("didEnable");
            FlurryLoggingManager.Instance.LogEvent("Tower Upgrade Menu Accessed", _flurryLog, false);
        }
    }

    /// <summary>
    /// Buys the current tower when it is not yet owned. On a successful Spend it adds the tower,
    /// refetches ownership, saves, and redraws through SelectTower so the tower shows as owned. It
    /// then logs the purchase, awards "F38" and raises TowerBoughtEvent.
    /// </summary>
    private void BuyTower()
    {
        if (_currentTower != null && _listOfOwnedTowers.Contains(_currentTower.TowerNameEnum) == false)
        {
            int freemiumCost = _currentTower.TowerFreemiumPrice;
            int premiumCost = _currentTower.TowerPremiumPrice;

            if (PlayerController.Instance.Spend(freemiumCost, premiumCost, true))
            {
                _flurryLog["made purchase"] = true.ToString();

                AudioController.Instance.PlayCachedSound("sfx_menu_buy", 0.1f);

                DataManager.Instance.AddTower(_currentTower.TowerNameString);
                _listOfOwnedTowers = DataManager.Instance.GetUnlockedTowerNames();
                
                SetupLocks();

                DataManager.Instance.SaveDataLocally();

                SelectTower(_currentTower);
                // Cleared again after SelectTower, so the ribbon stays off for the now-owned
                // tower.
                _salesRibbonRenderer.enabled = false;

                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("tower", _currentTower.TowerTitle);
                parameters.Add("freemium cost", freemiumCost.ToString());
                parameters.Add("premium cost", premiumCost.ToString());
                FlurryLoggingManager.Instance.LogEvent("Bought Tower", parameters, false);

                GameAchievementManager.Instance.AwardAchievement("F38", 0f, true);

                if (_towerBoughtEvent != null)
                {
                    _towerBoughtEvent();
                }
            }
        }
    }

    /// <summary>
    /// Handles the buy button. It refuses while disconnected, buys the tower for selection -1, and
    /// does nothing for a locked slot. Otherwise it charges the cost at the current level and
    /// raises that level by one. Example: A1 at level 4 charges FreemiumCosts[4]/PremiumCosts[4]
    /// and moves to 5, which then shows MAX.
    /// </summary>
    private void Buy()
    {
        if (FortressGameManager.Instance.IsConnected == false)
        {
            StartCoroutine(ShowPingFailed());
            return;
        }

        if (_currentTower != null)
        {
            if (_currentTalentSelection <= -1)
            {
                BuyTower();
                return;
            }
            else
            {
                if (_padlocks[_currentTalentSelection].enabled)
                {
                    return;
                }
            }

            Dictionary<TowerName, List<int>> savedUpgradeData = DataManager.Instance.SavedUpgradeData;
            List<int> currentData = savedUpgradeData[_currentTower.TowerNameEnum];

            int nextTalentLevel = currentData[_currentTalentSelection];
            int freemiumCost = 0;
            int premiumCost = 0;

            // The premium slot charges PremiumTalentCost in premium currency only.
            if (_currentTalentSelection == 4)
            {
                premiumCost = _currentTower.PremiumTalentCost;
            }
            else if (_currentTalent != null)
            {
                if (_currentTalent.FreemiumCosts.Count > nextTalentLevel)
                {
                    freemiumCost = _currentTalent.FreemiumCosts[nextTalentLevel];
                }

                if (_currentTalent.PremiumCosts.Count > nextTalentLevel)
                {
                    premiumCost = _currentTalent.PremiumCosts[nextTalentLevel];
                }
            }
            else
            {
                return;
            }

            // Levels of 5 or more are never charged; the redraw and local save below still run.
            if (nextTalentLevel < 5)
            {
                if (PlayerController.Instance.Spend(freemiumCost, premiumCost, true))
                {
                    _flurryLog["made purchase"] = true.ToString();

                    // Raises the level inside the list held by SavedUpgradeData for this tower.
                    currentData[_currentTalentSelection]++;

                    PopulateLevels(savedUpgradeData[_currentTower.TowerNameEnum]);

                    // A premium purchase awards "F18" and checks the per-type achievements.
                    if (_currentTalentSelection == 4)
                    {         
                        GameAchievementManager.Instance.AwardAchievement("F18", 0f, true);
                        CheckTalentAchievements();
                    }

                    Dictionary<string, string> parameters = new Dictionary<string, string>();

                    if (_currentTalent != null)
                    {
                        parameters.Add("talent name", _currentTalent.Title);
                    }
                    parameters.Add("tower name", _currentTower.TowerTitle);
                    // The logged level is the one before the increment.
                    parameters.Add("talent level", nextTalentLevel.ToString());
                    parameters.Add("freemium cost", freemiumCost.ToString());
                    parameters.Add("premium cost", premiumCost.ToString());
                    FlurryLoggingManager.Instance.LogEvent("Bought Tower Talent", parameters, false);

                    GameAchievementManager.Instance.AwardAchievement("F17", 0f, true);

                    // Pre-game text is refreshed when the tower is TemporaryGenerator or the
                    // talent changes joule cost.
                    if (_currentTower.TowerNameEnum == TowerName.TemporaryGenerator || (_currentTalent != null && _currentTalent.Talent == TowerTalentName.JouleCost))
                    {
                        _preGameMenu.UpdateText();
                    }

                    AudioController.Instance.PlayCachedSound("sfx_menu_buy", 0.1f);
                    // User custom data is saved through LoginManager only after a successful
                    // purchase, while SaveDataLocally below runs on every path past the early
                    // returns.
                    LoginManager.Instance.SaveUserCustomData();
                }
            }

            SetupLocks();
            // Re-selecting the same slot redraws the price and button for the new level, and may
            // disable buying if it is now maxed.
            SelectTalent(_currentTalentSelection);

            DataManager.Instance.SaveDataLocally();
        }
    }

    /// <summary>
    /// Spawns the error popup from Resources, placed 3 units along -z from the menu; this coroutine
    /// destroys it after 4 seconds.
    /// </summary>
    private IEnumerator ShowPingFailed()
    {
        GameObject go = (GameObject)Instantiate(Resources.Load("MatchMakingErrorPopup"));
        go.transform.position = new Vector3(0.0f, 560.0f, transform.position.z - 3.0f);

        MatchMakingErrorPopupMenu message = go.GetComponent<MatchMakingErrorPopupMenu>();
        message.ErrorMessage = "You cannot purchase items\nwhile disconnected from\nSkyVu Network";
        message.DisplayTime = 10.0f;

        yield return new WaitForSeconds(4.0f);
        Destroy(go);
    }

    /// <summary>
    /// Awards the type achievement ("F20" Generator, "F21" Offense, "F22" Defense, "F19" Demo) when
    /// every tower of the current tower's type has entry 4 above 0; an empty tower list counts as
    /// all owned. It then awards "F23" once PlayerAchievements holds all four. Other types return
    /// at the first switch.
    /// </summary>
    private void CheckTalentAchievements()
    {
        if (_currentTower != null)
        {
            List<Tower> towers;

            switch (_currentTower.Type)
            {
                case TowerType.Generator:
                    towers = TowerInfo.Instance.GetTowers(TowerType.Generator);
                    break;
                case TowerType.Offense:
                    towers = TowerInfo.Instance.GetTowers(TowerType.Offense);
                    break;
                case TowerType.Defense:
                    towers = TowerInfo.Instance.GetTowers(TowerType.Defense);
                    break;
                case TowerType.Demo:
                    towers = TowerInfo.Instance.GetTowers(TowerType.Demo);
                    break;

                default:
                    return;
            }

            bool awardAchievement = true;
            foreach(Tower t in towers)
            {
                // Every tower of the type needs saved upgrade data, or the indexer throws.
                List<int> currentData = DataManager.Instance.SavedUpgradeData[t.TowerNameEnum];
                if (currentData[4] <= 0)
                {
                    awardAchievement = false;
                    break;
                }
            }

            if (awardAchievement)
            {
                switch (_currentTower.Type)
                {
                    case TowerType.Generator:
                        GameAchievementManager.Instance.AwardAchievement("F20", 0f, true);
                        break;
                    case TowerType.Offense:
                        GameAchievementManager.Instance.AwardAchievement("F21", 0f, true);
                        break;
                    case TowerType.Defense:
                        GameAchievementManager.Instance.AwardAchievement("F22", 0f, true);
                        break;
                    case TowerType.Demo:
                        GameAchievementManager.Instance.AwardAchievement("F19", 0f, true);
                        break;

                    default:
                        return;
                }
            }

            if (DataManager.Instance.PlayerAchievements.Contains("F19") &&
                DataManager.Instance.PlayerAchievements.Contains("F20") &&
                DataManager.Instance.PlayerAchievements.Contains("F21") &&
                DataManager.Instance.PlayerAchievements.Contains("F22"))
            {
                GameAchievementManager.Instance.AwardAchievement("F23", 0f, true);
            }
        }
    }

    /// <summary>
    /// The selection is clamped to 0..4, so -1 becomes A1 and 7 becomes premium.
    /// </summary>
    private void SelectTalent(int selection)
    {
        selection = Mathf.Clamp(selection, 0, 4);

        switch(selection)
        {
            case 0:
                SelectTalentA1();
                break;
            case 1:
                SelectTalentA2();
                break;
            case 2:
                SelectTalentB1();
                break;
            case 3:
                SelectTalentB2();
                break;
            case 4:
                SelectPremiumTalent();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Logs every press, and _currentTower must already be set for that. Talent slot names act only
    /// when DataManager reports the tower as owned; pressing B1 also advances the tutorial from its
    /// SelectCost state. Tower navigation, buy and back buttons are handled for any tower.
    /// </summary>
    public void ButtonPressed(string name)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("menu name", "Tower Upgrade Menu");
        parameters.Add("button name", name);
        parameters.Add("tower", _currentTower.TowerTitle);
        FlurryLoggingManager.Instance.LogEvent("ButtonPress", parameters, false);

        if (DataManager.Instance.OwnsTower(_currentTower.TowerNameEnum))
        {
            switch (name)
            {
                case "TalentA1":
                    SelectTalentA1();
                    break;

                case "TalentA2":
                    SelectTalentA2();
                    break;

                case "TalentB1":
                    SelectTalentB1();

                    if (TutorialManager.Instance.TutorialState == TutorialState.SelectCost)
                    {
                        StartCoroutine(TutorialManager.Instance.NextTutorialState());
                    }

                    break;

                case "TalentB2":
                    SelectTalentB2();
                    break;

                case "TalentPremium":
                    SelectPremiumTalent();
                    break;
            }
        }
        
        switch (name)
        {
            case "TowerBase":
                SelectTowerPosition();
                break;
            case "TowerNext":
                NextTower();
                break;
            case "TowerPrevious":
                PreviousTower();
                break;
            case "BuyButton":
                Buy();

                // The tutorial advances from SelectBuy after any buy press, even one that bought
                // nothing.
                if (TutorialManager.Instance.TutorialState == TutorialState.SelectBuy)
                {
                    StartCoroutine(TutorialManager.Instance.NextTutorialState());
                }

                break;
            case "BackButton":
                // Back spawns the main menu under this menu's parent at the local origin, then
                // destroys this menu, which triggers OnDestroy's analytics.
                GameObject mainMenu = (GameObject)Instantiate(Resources.Load("MainMenu"));
                mainMenu.transform.parent = transform.parent;
                mainMenu.transform.localPosition = Vector3.zero;
                Destroy(gameObject);
                break;
            default:
                break;
        }
    }

    public override void ButtonPressed(GUIButton button)
    {
        // Any button whose name contains "Box" selects the tower slot before its name is
        // dispatched.
        if (button.name.Contains("Box"))
        {
            SelectTowerPosition();
        }
        
        ButtonPressed(button.name);
    }
}
