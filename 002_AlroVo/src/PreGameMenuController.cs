/*
 * Drives the pre-battle tower menu. It builds a grid of tower boxes from prefab names and the
 * player's owned or purchasable towers, lets the player tap boxes into a bar of selection slots,
 * and then either starts a campaign game or hands the selection to multiplayer. In the TowerSelect
 * state, Start runs setup in a fixed order: build the boxes, size the selection array, lay out the
 * grid, create the slot frames, preselect, then show the recommended page. Tab presses arrive
 * through ButtonPressed, and most other actions arrive through ButtonUnpressed, which dispatches
 * on substrings of the pressed button's name. _allTowers, _currentTowers, _selectedTowers and
 * _numberOfSelectedTowers are shared by layout, scrolling, selection and animation, and the chosen
 * prefab names are written to FortressGameManager.MultiplayerTowers, which Start reads back as the
 * next preselection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using UnityEngine;
using SkyVuEngine.Core.Enums;

public class PreGameMenuController : IButtonListener
{
    /// <summary>
    /// Chooses which setup branch Start runs, and whether boxes can be added to the selection bar;
    /// in Shop the selection is blocked. TransmogrifyIntoShopMenu switches it to Shop at runtime.
    /// </summary>
    [SerializeField]
    public PreGameState _preGameState;

    [SerializeField]
    private TextMesh _titleText;

    [SerializeField]
    private tk2dSprite _heroBox;

    [SerializeField]
    private tk2dSprite _weaponConfirmSprite;

    [SerializeField]
    private GUIButton _playButton;

    [SerializeField]
    private GUIButton _mapButton;

    [SerializeField]
    private GUIButton _heroButton;

    [SerializeField]
    private GameObject _topPlank;

    [SerializeField]
    private GameObject _framePrefab;

    [SerializeField]
    private GameObject _saleRibbonPrefab;

    private GameObject _multiplayerTowers;

    [SerializeField]
    private Camera _viewportCamera;

    /// <summary>
    /// Scroll region in world units that a touch must begin inside before dragging can scroll;
    /// TouchBeganEvent shifts its x by the camera's x position before testing.
    /// </summary>
    [SerializeField]
    private Rect _scrollArea;

    /// <summary>
    /// Screen distance a touch must travel before a drag counts as scrolling; Start overwrites the
    /// inspector value with 15.
    /// </summary>
    [SerializeField]
    private float _scrollStartThreshold;

    /// <summary>
    /// Parent of every instantiated tower box; the highlight is moved back here before the boxes
    /// are destroyed and rebuilt.
    /// </summary>
    [SerializeField]
    private Transform _towerBoxParentTransform;

    [SerializeField]
    private Transform _upgradeTransform;

    [SerializeField]
    private UpgradeMenuController _upgradeMenu;

    [SerializeField]
    private FortressMenuController _fortressMenu;

    [SerializeField]
    private Transform _fortressMenuTransform;

    /// <summary>
    /// The four prefab-name arrays are indexed in step with the four tower categories in
    /// GetAvailableTowers: generator, offense, defence, demo. Each name is loaded from Resources
    /// and instantiated once per rebuild.
    /// </summary>
    [SerializeField]
    private string[] _generatorTowerPrefabNames;

    [SerializeField]
    private string[] _offenseTowerPrefabNames;

    [SerializeField]
    private string[] _defenceTowerPrefabNames;

    [SerializeField]
    private string[] _demoTowerPrefabNames;

    [SerializeField]
    private GameObject[] _enemiesPrefab;

    [SerializeField]
    private Transform _upgradeButton;

    [SerializeField]
    private Vector3 _upgradeButtonPosition;

    /// <summary>
    /// Marker placed just behind the last tapped box and parented to it so it moves with the grid
    /// when scrolled; parked at -500 on each axis when hidden.
    /// </summary>
    [SerializeField]
    private Transform _towerHighlight;

    [SerializeField]
    private Transform _recommendedTransform;

    [SerializeField]
    private Vector3 _recommendedPosition;

    [SerializeField]
    private MeshRenderer _bundleDealMesh;

    [SerializeField]
    private GameObject _bundleWindowPrefab;

    [SerializeField]
    private Transform _bundleButtonDefaultTransform;

    /// <summary>
    /// World positions the recommended page moves boxes onto; the slot count caps how many boxes
    /// SetupRecommendedTowers picks.
    /// </summary>
    [SerializeField]
    private List<Transform> _recommendedTowerSlots;

    [SerializeField]
    private GameObject _upgradeArrowTabPrefab;

    [SerializeField]
    private GameObject _upgradeArrowPrefab;

    [SerializeField]
    private GUIButton _upgradeHeroesButton;

    [SerializeField]
    private string _recommendedString = "RECOMMENDED";

    /// <summary>
    /// Set when a touch begins inside the scroll area; scrolling only starts once the drag also
    /// passes the threshold.
    /// </summary>
    private bool _canStartScrolling;

    private bool _isScrolling;

    private float _scrollBoundsTop;

    private float _scrollBoundsBottom;

    /// <summary>
    /// Running total of the vertical offset applied to the current boxes, kept between
    /// _scrollBoundsBottom and _scrollBoundsTop.
    /// </summary>
    private float _currentScrollPosition;

    private Vector2 _scrollStartPosition;

    [SerializeField]
    private float _scrollSpeedMultiplier = 1f;

    private Camera _camera;

    /// <summary>
    /// Every box kept by GetAvailableTowers, in category order (generator, offense, defence, demo);
    /// within a category, owned boxes come first, then boxes for sale.
    /// </summary>
    private GameObject[] _allTowers;

    private GameObject[] _generatorTowers;

    private GameObject[] _offenseTowers;

    private GameObject[] _defenceTowers;

    private GameObject[] _demoTowers;

    private GameObject[] _forSaleTowers;

    private List<GameObject> _boxFrames;

    /// <summary>
    /// The array the grid is currently showing and scrolling; it points at _allTowers or at one of
    /// the category arrays.
    /// </summary>
    private GameObject[] _currentTowers;

    /// <summary>
    /// Boxes in the selection bar, sized to MaxAllowableTowers; only the first
    /// _numberOfSelectedTowers entries are live, and entry i sits in bar slot i.
    /// </summary>
    private GameObject[] _selectedTowers;

    private GameObject[] _selectedEnemies;

    private int _numberOfSelectedTowers;

    /// <summary>
    /// Index into BundleManager's bundle list chosen at random by SetupBundleDeal, passed on to the
    /// bundle window.
    /// </summary>
    private int _bundleId;

    /// <summary>
    /// Tower last tapped in the grid; a second tap on the same tower opens the upgrade menu.
    /// HideUpgradeButton resets it to NONE, so changing tabs clears the double tap.
    /// </summary>
    private TowerName _currentUpgradeTower;

    /// <summary>
    /// True while the upgrade menu is open; selection then starts its fly-in animation from a fixed
    /// point instead of the tapped box. HideAllTowers clears it.
    /// </summary>
    private bool _isUpgradeMenuActive;

    private PreGameMenuController.TowerSelectState _currentTowerSelectState = PreGameMenuController.TowerSelectState.All;

    /// <summary>
    /// Local offset of the upgrade arrow added to each owned box in GetAvailableTowers.
    /// </summary>
    [SerializeField]
    private Vector3 _infoButtonOffset = new Vector3(65f, 38f, -0.1f);

    /// <summary>
    /// Towers already in the bar, used to refuse a second copy of the same tower; kept in step with
    /// _selectedTowers by the add and remove paths.
    /// </summary>
    private List<TowerName> _selectedTowersEnums = new List<TowerName>();

    /// <summary>
    /// Units per second for the fly-to-bar animation; AnimatePreselect moves at a fifth of this
    /// speed.
    /// </summary>
    [SerializeField]
    private float _iconMoveSpeed;

    [SerializeField]
    private Transform _menuButton;

    [SerializeField]
    private TextMesh _grenadePriceText;

    [SerializeField]
    private Renderer _grenadeFreemiumRenderer;

    [SerializeField]
    private Renderer _grenadePremiumRenderer;

    /// <summary>
    /// True while a box is flying to the bar; ButtonUnpressed ignores all presses until the
    /// animation ends.
    /// </summary>
    private bool _isAnimating;

    [SerializeField]
    private GUIButton _nextButton;

    /// <summary>
    /// Selections needed before the next button enables, lowered to the number of unlocked towers
    /// when fewer are unlocked.
    /// </summary>
    [SerializeField]
    private int _minimumNumberOfTowersToStart = 2;

    [SerializeField]
    private string _addTowerSound = "sfx_prebattle_addtower";

    [SerializeField]
    private string _removeTowerSound = "sfx_prebattle_removetower";

    [SerializeField]
    private Transform _freeCurrencyTransform;

    /// <summary>
    /// Number of selection slots, set to 3, 4, 5 or 6 by FindMaxAllowableTowers.
    /// </summary>
    public int MaxAllowableTowers { get; set; }

    public int MaxAllowableEnemies { get; set; }

    /// <summary>
    /// Prefab-name prefixes of boxes to place in the bar on entry; Start fills this from
    /// FortressGameManager.MultiplayerTowers, which StartGame and PlayButtonPressed write.
    /// </summary>
    public string[] PreselectedTowers { get; set; }

    /// <summary>
    /// Caches the add and remove sounds, then moves buttons around for the current game type. In
    /// multiplayer the menu button takes the map button's local position and the map button is
    /// parked at -500 on each axis. The free-currency element is parked the same way when
    /// DataManager.ShowNativeX is false.
    /// </summary>
    private void Awake()
    {
        AudioController.Instance.LoadSound(this._addTowerSound);
        AudioController.Instance.LoadSound(this._removeTowerSound);

        if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
        {
            if (_menuButton != null)
            {
                _menuButton.localPosition = _mapButton.transform.localPosition;
                _mapButton.transform.localPosition = new Vector3(-500,-500,-500);
            }
        }

        if (!DataManager.Instance.ShowNativeX)
        {
            _freeCurrencyTransform.position = new Vector3(-500f, -500f, -500f);
        }
    }

    /// <summary>
    /// Shows the recommended page: HideAllTowers clears the grid and closes the submenus, then the
    /// bundle deal and recommended boxes are set up. The upgrade-heroes button is disabled only on
    /// campaign level 1 outside the shop.
    /// </summary>
    public void ShowRecommendedPage()
    {
        HideAllTowers();

        _titleText.text = _recommendedString;
        _recommendedTransform.localPosition = _recommendedPosition;

        _currentTowerSelectState = TowerSelectState.Recommended;

        SetupBundleDeal();
        SetupRecommendedTowers();

        if (CampaignManager.Instance.CurrentLevel == 1 && FortressGameManager.Instance.CurrentGameType == GameType.Campaign && _preGameState != PreGameState.Shop)
        {
            _upgradeHeroesButton.disable();
        }
    }

    /// <summary>
    /// Fills the recommended slots. In a campaign, the first up to three names from
    /// CampaignManager.RecommendedTowers are matched against every box's TowerName. The remaining
    /// slots are filled by scanning _allTowers from the index equal to the number already picked.
    /// Each box is taken with a 50% roll, but the last three indices are always taken; for 12
    /// boxes, indices 9, 10 and 11 are accepted without a roll. Picked boxes are then moved onto
    /// the slot positions in order.
    /// </summary>
    private void SetupRecommendedTowers()
    {
        if (_recommendedTowerSlots.Count > 0)
        {
            List<GameObject> recommendedTowers = new List<GameObject>();

            if (FortressGameManager.Instance.CurrentGameType == GameType.Campaign && CampaignManager.Instance.RecommendedTowers != null && CampaignManager.Instance.RecommendedTowers.Length > 0)
            {
                // Unused second and third names stay empty strings, so only boxes whose TowerName
                // equals them would match.
                string first = CampaignManager.Instance.RecommendedTowers[0];
                string second = string.Empty;
                string third = string.Empty;

                if (CampaignManager.Instance.RecommendedTowers.Length > 1)
                {
                    second = CampaignManager.Instance.RecommendedTowers[1];

                    if (CampaignManager.Instance.RecommendedTowers.Length > 2)
                    {
                        third = CampaignManager.Instance.RecommendedTowers[2];
                    }
                }

                foreach (GameObject tower in _allTowers)
                {
                    GUITowerButton towerButton = tower.GetComponent<GUITowerButton>();

                    if (towerButton.TowerName == first || towerButton.TowerName == second || towerButton.TowerName == third)
                    {
                        recommendedTowers.Add(tower);
                    }
                }
            }

            // Scanning starts at the count picked so far; with two campaign picks the random fill
            // begins at _allTowers[2], and Contains skips a box that was already picked.
            int index = recommendedTowers.Count;

            while (recommendedTowers.Count < _recommendedTowerSlots.Count && index < _allTowers.Length)
            {
                if (UnityEngine.Random.Range(0, 100) < 50 || index > _allTowers.Length - 4)
                {
                    if (!recommendedTowers.Contains(_allTowers[index]))
                    {
                        recommendedTowers.Add(_allTowers[index]);
                    }
                }

                if (recommendedTowers.Count >= _recommendedTowerSlots.Count)
                {
                    break;
                }

                index++;
            }

            // The loop stops at whichever list is shorter, so extra slots stay empty when there
            // are too few boxes.
            for (int i = 0; i < _recommendedTowerSlots.Count && i < recommendedTowers.Count; i++)
            {
                recommendedTowers[i].transform.position = _recommendedTowerSlots[i].position;
            }
        }
    }

    /// <summary>
    /// Parks the recommended page at -500 on each axis, the same spot this menu uses to hide other
    /// objects.
    /// </summary>
    private void HideRecommendedPage()
    {
        _recommendedTransform.localPosition = new Vector3(-500f, -500f, -500f);
    }

    private void ShowUpgradeButton()
    {
        _upgradeButton.localPosition = _upgradeButtonPosition;
    }

    /// <summary>
    /// Also resets _currentUpgradeTower, so the next tap on any tower counts as a first tap.
    /// </summary>
    private void HideUpgradeButton()
    {
        if (_upgradeButton != null)
        {
            _upgradeButton.localPosition = new Vector3(-500f, -500f, -500f);
        }

        _currentUpgradeTower = TowerName.NONE;
    }

    public void SetHeroSpriteId(int id)
    {
        _heroBox.spriteId = id;
    }

    public void SetWeaponSpriteId(int id)
    {
        _weaponConfirmSprite.spriteId = id;
    }

    /// <summary>
    /// Picks a random bundle and shows its image on the deal mesh, hiding the default bundle
    /// button. With no bundles, the mesh and its collider are turned off and the default button
    /// takes the mesh's position. When bundles exist but the image is null, neither branch changes
    /// anything.
    /// </summary>
    private void SetupBundleDeal()
    {
        BundleManager.Instance.RefreshBundles();
        List<BundleEntity> bundles = BundleManager.Instance.Bundles;

        if (bundles != null && bundles.Count > 0)
        {
            // Random.Range with int arguments excludes the upper bound, so the index is always a
            // valid list position.
            _bundleId = UnityEngine.Random.Range(0, bundles.Count);
            Texture2D bundleImage = BundleManager.Instance.BundleImage(bundles[_bundleId].BundleId);

            if (bundleImage != null)
            {
                _bundleDealMesh.material.mainTexture = bundleImage;
                _bundleDealMesh.enabled = true;
                _bundleDealMesh.collider.enabled = true;

                _bundleButtonDefaultTransform.transform.position = new Vector3(-500f, -500f, -500f);
            }
        }
        else
        {
            _bundleDealMesh.collider.enabled = false;
            _bundleDealMesh.enabled = false;

            _bundleButtonDefaultTransform.transform.position = _bundleDealMesh.transform.position;
        }
    }

    /// <summary>
    /// Per-scene setup. It refreshes the economy and talents, subscribes the three touch handlers
    /// (OnDestroy removes them), and has the upgrade menu rebuild the grid through
    /// GetAvailableTowers whenever a tower is bought. The grenade price display picks premium when
    /// its price is above zero and freemium otherwise, the same rule BuyGrenade uses.
    /// </summary>
    private void Start()
    {
        _scrollStartThreshold = 15f;

        LoginManager.Instance.UpdateEconomy(false);
        TowerInfo.Instance.PopulateTalents();
        FortressGameManager.Instance.GameState = GameState.IDLE;

        InteractionController.Instance.ScreenTouchBeganEvent += this.TouchBeganEvent;
        InteractionController.Instance.ScreenTouchMovedEvent += this.TouchMovedEvent;
        InteractionController.Instance.ScreenTouchEndedEvent += this.TouchEndedEvent;

        _camera = CameraManager.MainCamera;

        AudioController.Instance.LoadSound("sfx_menu_buy");

        _upgradeMenu.TowerBoughtEvent += new Action(GetAvailableTowers);

        if (DataManager.Instance.GrenadePremiumPrice > 0)
        {
            _grenadePriceText.text = DataManager.Instance.GrenadePremiumPrice.ToString();

            _grenadePremiumRenderer.enabled = true;
            _grenadeFreemiumRenderer.enabled = false;
        }
        else
        {
            _grenadePriceText.text = DataManager.Instance.GrenadeFreemiumPrice.ToString();

            _grenadePremiumRenderer.enabled = false;
            _grenadeFreemiumRenderer.enabled = true;
        }

        FortressGameManager.Instance.IsReady = false;

        // Must run before the branches below, because GetMaxSelectedTowers and CreateBoxFrames
        // size the selection array and frames from MaxAllowableTowers.
        FindMaxAllowableTowers();
        MaxAllowableEnemies = 4;

        this._canStartScrolling = false;
        this._isScrolling = false;

        _isAnimating = false;

        // Order matters: boxes must exist before layout, the selection array before
        // PreselectTowers writes into it, and the frames before the animation targets their slot
        // positions.
        if (_preGameState == PreGameState.TowerSelect)
        {
            GetAvailableTowers();
            GetMaxSelectedTowers();

            _currentTowers = _allTowers;

            ShowCurrentTowers();

            CreateBoxFrames();

            DisableUpgradeMenu();

            PreselectedTowers = FortressGameManager.Instance.MultiplayerTowers;
            PreselectTowers();

            ShowRecommendedPage();
        }
        else if (_preGameState == PreGameState.Shop)
        {
            GetAvailableTowers();
            GetMaxSelectedTowers();

            _currentTowers = _allTowers;

            ShowCurrentTowers();

            DisableUpgradeMenu();

            ShowRecommendedPage();
        }

        if (RPCManager.Instance != null)
        {
            RPCManager.Instance.PlayerReady(false);
        }

        // Campaign 1 has per-level scripted steps; the level 1 branches and the other campaigns'
        // level 1 branches do nothing.
        if(FortressGameManager.Instance.CurrentGameMode == GameMode.Campaign)
        {
            if(CampaignManager.Instance.CurrentCampaign == 1)
            {
                if(CampaignManager.Instance.CurrentLevel == 1)
                {

                }
                else if(CampaignManager.Instance.CurrentLevel == 2)
                {
                    if(this._preGameState == PreGameState.TowerSelect)
                    {
                        // Level 2 places a generator box and a basic attack box straight into the
                        // bar and starts the game at once, skipping player selection. StartGame
                        // destroys this menu, and the component is also disabled.
                        GameObject generatorBox = UnityEngine.Object.Instantiate(Resources.Load("GeneratorBox")) as GameObject;
                        GameObject basicAttackBox = UnityEngine.Object.Instantiate(Resources.Load("BasicAttackBox")) as GameObject;

                        this.AddDirectlyToBar(generatorBox);
                        this.AddDirectlyToBar(basicAttackBox);
                        this.StartGame();
                        this.enabled = false;
                    }
                }
                else if(CampaignManager.Instance.CurrentLevel == 3)
                {
                    // Starts the consumable tutorial only when the player holds no grenades and
                    // has not finished that tutorial.
                    if (DataManager.Instance.ConsumableGrenade == 0 && !DataManager.Instance.GrenadeTutorialDone)
                    {
                        TutorialManager.Instance.SetTutorial(Tutorial.Consumable);
                        StartCoroutine(TutorialManager.Instance.NextTutorialState());
                    }
                }
                else if (CampaignManager.Instance.CurrentLevel == 4)
                {
                    // Starts the upgrade tutorial when the third saved upgrade entry for the
                    // Generator tower is zero.
                    if (DataManager.Instance.SavedUpgradeData[TowerName.Generator][2] == 0)
                    {
                        TutorialManager.Instance.SetTutorial(Tutorial.Upgrade);
                        StartCoroutine(TutorialManager.Instance.NextTutorialState());
                    }
                }
            }
            else if(CampaignManager.Instance.CurrentCampaign == 2)
            {
                if(CampaignManager.Instance.CurrentLevel == 1)
                {
                    
                }
            }
            else if(CampaignManager.Instance.CurrentCampaign == 3)
            {
                if(CampaignManager.Instance.CurrentLevel == 1)
                {
                    
                }
            }
        }
    }

    /// <summary>
    /// Starts from three slots and raises the count by the owned label ids; the highest id found
    /// wins. Owning 82 gives 6, 81 gives 5 and 80 gives 4, so a player owning both 80 and 82 gets
    /// 6.
    /// </summary>
    private void FindMaxAllowableTowers()
    {
		MaxAllowableTowers = 3;
		
        HashSet<int> ownedLabels = DataManager.Instance.GetOwnedLabelIds();

        if (ownedLabels.Contains(82))
        {
            this.MaxAllowableTowers = 6;
        }
        else if (ownedLabels.Contains(81))
        {
            this.MaxAllowableTowers = 5;
        }
        else if (ownedLabels.Contains(80))
        {
            this.MaxAllowableTowers = 4;
        }
    }

    /// <summary>
    /// Enables the next button once enough towers are selected. The threshold is the smaller of the
    /// unlocked tower count and _minimumNumberOfTowersToStart; with one unlocked tower and a
    /// minimum of 2, a single selection is enough.
    /// </summary>
    private void CheckMinTowers()
    {
        int availableTowers = DataManager.Instance.GetUnlockedTowerNames().Count;
        int minTowers = availableTowers < _minimumNumberOfTowersToStart ? availableTowers : _minimumNumberOfTowersToStart;

        if (_numberOfSelectedTowers >= minTowers)
        {
            _nextButton.enable();
        }
        else
        {
            _nextButton.disable();
        }
    }

    /// <summary>
    /// HideAllTowers must run first because it clears _isUpgradeMenuActive and re-enables the
    /// viewport camera; the flag and camera are then set for the open menu. The menu slides from y
    /// -800 to y -135.
    /// </summary>
    private void EnableUpgradeMenu()
    {
        HideAllTowers();

        _isUpgradeMenuActive = true;

        _viewportCamera.enabled = false;
        _viewportCamera.gameObject.SetActive(false);

        _upgradeTransform.localPosition = new Vector3(150f, -135f, -1f);
    }

    private void DisableUpgradeMenu()
    {
        _viewportCamera.enabled = true;
        _viewportCamera.gameObject.SetActive(true);

        _upgradeTransform.localPosition = new Vector3(150f, -800, -1f);
    }

    /// <summary>
    /// Same pattern as EnableUpgradeMenu, at z -2; Refresh lets the fortress menu update its
    /// contents on each opening.
    /// </summary>
    private void EnableFortressMenu()
    {
        HideAllTowers();

        _viewportCamera.enabled = false;
        _viewportCamera.gameObject.SetActive(false);

        _fortressMenuTransform.localPosition = new Vector3(150f, -135f, -2f);
        _fortressMenu.Refresh();
    }

    private void DisableFortressMenu()
    {
        _viewportCamera.enabled = true;
        _viewportCamera.gameObject.SetActive(true);

        _fortressMenuTransform.localPosition = new Vector3(150f, -800, -1f);
    }


    private void OnDestroy()
    {
        InteractionController.Instance.ScreenTouchBeganEvent -= this.TouchBeganEvent;
        InteractionController.Instance.ScreenTouchMovedEvent -= this.TouchMovedEvent;
        InteractionController.Instance.ScreenTouchEndedEvent -= this.TouchEndedEvent;
        IAPManager.Instance.TowerSpaceUpgradeEvent -= new Action(this.TransactionResponse);
    }

    /// <summary>
    /// Rebuilds the tower grid. All old boxes are destroyed. Each category's prefab names are
    /// instantiated, and the boxes are then kept in two passes: first the owned towers in
    /// DataManager's order, then purchasable towers the player does not own, which get a sale
    /// ribbon. The four category arrays are concatenated into _allTowers, and each owned box
    /// receives a child upgrade arrow named "UpgradeArrow". Instantiated boxes matched by neither
    /// pass are left out of every array.
    /// </summary>
    private void GetAvailableTowers()
    {
        if (_allTowers != null)
        {
            // The highlight may sit under one of the old buttons, so it is moved out before they go.
            if (_towerHighlight != null)
            {
                _towerHighlight.parent = _towerBoxParentTransform;
                _towerHighlight.position = new Vector3(-500f, -500f, -500f);
            }

            for (int i = 0; i < _allTowers.Length; i++)
            {
                Destroy(_allTowers[i]);
            }
        }

        _allTowers = null;
        _generatorTowers = null;
        _offenseTowers = null;
        _defenceTowers = null;
        _demoTowers = null;

        string[][] towerPrefabs = { _generatorTowerPrefabNames,
                                 _offenseTowerPrefabNames,
                                 _defenceTowerPrefabNames,
                                 _demoTowerPrefabNames
                               };

        List<GameObject>[] instantiatedButtons = { new List<GameObject>(),
                                                  new List<GameObject>(),
                                                  new List<GameObject>(),
                                                  new List<GameObject>()
                                                };

        List<string>[] purchasedTowerButtonNames = {DataManager.Instance.GetGeneratorTowers(),
                                                 DataManager.Instance.GetOffenseTowers(),
                                                 DataManager.Instance.GetDefenseTowers(),
                                                 DataManager.Instance.GetDemoTowers()
                                                };

        GameObject[][] buttonGroupArray = new GameObject[4][];
        TowerType[] towerType = { TowerType.Generator,
                                TowerType.Offense,
                                TowerType.Defense,
                                TowerType.Demo
                              };

        // p indexes towerPrefabs, instantiatedButtons, purchasedTowerButtonNames and towerType
        // together, so all four arrays must stay in the same category order.
        for (int p = 0; p < towerPrefabs.Length; p++)
        {
            foreach (string pString in towerPrefabs[p])
            {
                GameObject box = UnityEngine.Object.Instantiate(Resources.Load(pString)) as GameObject;
                instantiatedButtons[p].Add(box);
                box.transform.parent = _towerBoxParentTransform;
            }

            List<GameObject> boxObjects = new List<GameObject>();
            List<String> purchasedObjects = purchasedTowerButtonNames[p];
            List<GameObject> instantiatedObjects = instantiatedButtons[p];

            foreach (string s in purchasedObjects)
            {
                bool found = false;

                // The !found test stops at the first box with a matching TowerName, so a name
                // listed twice in the prefab array is only kept once per pass.
                for (int i = 0; i < instantiatedObjects.Count  && !found; i++)
                {
                    if (instantiatedObjects[i].GetComponent<GUITowerButton>().TowerName == s)
                    {
                        instantiatedObjects[i].GetComponent<GUITowerButton>().IsPurchaseTower = false;
                        boxObjects.Add(instantiatedObjects[i]);
                        found = true;
                    }
                }
            }

            // Second pass: towers of this category that are purchasable and not owned are flagged
            // IsPurchaseTower, which makes AttemptToAddToSelection open the upgrade menu instead
            // of selecting them.
            foreach (Tower t in TowerInfo.Instance.GetTowers())
            {
                if (t.Type == towerType[p] && t.Purchasable && !DataManager.Instance.OwnsTower(t.TowerNameEnum))
                {
                    bool found = false;

                    for (int i = 0; i < instantiatedObjects.Count && !found; i++)
                    {
                        if (instantiatedObjects[i].GetComponent<GUITowerButton>().TowerName == t.TowerNameString)
                        {
                            instantiatedObjects[i].GetComponent<GUITowerButton>().IsPurchaseTower = true;

                            GameObject saleRibbon = UnityEngine.Object.Instantiate(this._saleRibbonPrefab) as GameObject;
                            saleRibbon.transform.parent = instantiatedObjects[i].transform;
                            saleRibbon.transform.localPosition = new Vector3(-21.4f, 20.5f, -0.1f);

                            boxObjects.Add(instantiatedObjects[i]);
                            found = true;
                        }
                    }
                }
            }

            buttonGroupArray[p] = boxObjects.ToArray();
        }

        _generatorTowers = buttonGroupArray[0];
        _offenseTowers = buttonGroupArray[1];
        _defenceTowers = buttonGroupArray[2];
        _demoTowers = buttonGroupArray[3];

        // Sums the category lengths; for example, 3 generators, 4 offense, 2 defence and 1 demo
        // give an _allTowers length of 10, with copy offsets 0, 3, 7 and 9.
        int iLength = 0;
        for (int i = 0; i < buttonGroupArray.Length; i++)
        {
            iLength += buttonGroupArray[i].Length;
        }

        _allTowers = new GameObject[iLength];
        int copyIndex = 0;
        for (int i = 0; i < 4; i++)
        {
            buttonGroupArray[i].CopyTo(_allTowers, copyIndex);
            copyIndex += buttonGroupArray[i].Length;
        }

        foreach (GameObject tower in _allTowers)
        {
            if (DataManager.Instance.OwnsTower(tower.GetComponent<GUITowerButton>().TowerName))
            {
                GameObject upgradeButton = UnityEngine.Object.Instantiate(this._upgradeArrowPrefab) as GameObject;
                upgradeButton.transform.parent = tower.transform;
                upgradeButton.transform.localPosition = _infoButtonOffset;

                // RemoveUpgradeButton finds this child by the name "UpgradeArrow", so the name
                // must not change.
                upgradeButton.name = "UpgradeArrow";
            }
        }
    }

    /// <summary>
    /// Creates an empty selection array with one entry per allowed slot and resets the count, so
    /// the next button starts in its disabled state unless no towers are unlocked.
    /// </summary>
    private void GetMaxSelectedTowers()
    {
        _selectedTowers = new GameObject[MaxAllowableTowers];
        _numberOfSelectedTowers = 0;

        CheckMinTowers();
    }

    /// <summary>
    /// Copies the live selections into a new array of the current slot count, keeping bar order;
    /// used after the slot count grows from a purchase.
    /// </summary>
    private void ResizeSelectedTowers()
    {
        GameObject[] bufferArray = new GameObject[this.MaxAllowableTowers];

        for (int i = 0; i < this._numberOfSelectedTowers; i++)
        {
            bufferArray[i] = this._selectedTowers[i];
        }

        this._selectedTowers = bufferArray;
    }

    /// <summary>
    /// Creates one frame per slot at x = i * 95 + 230, the same spacing the fly-in animations
    /// target. Below six slots, an AddTowerSpaceBox is added at the next slot position; with 4
    /// slots, frames sit at 230, 325, 420 and 515, and the add box sits at 610.
    /// </summary>
    private void CreateBoxFrames()
    {
        _boxFrames = new List<GameObject>();

        for (int i = 0; i < MaxAllowableTowers; i++)
        {
            GameObject newFrame = UnityEngine.Object.Instantiate(_framePrefab) as GameObject;
            newFrame.transform.parent = this.transform;
            newFrame.transform.localPosition = new Vector3(i * 95 + 230, 13f, -0.5f);
            newFrame.transform.localScale = new Vector3(0.75f, 0.75f, 1f);

            _boxFrames.Add(newFrame);
        }

        if (this.MaxAllowableTowers < 6)
        {
            GameObject newFrame = UnityEngine.Object.Instantiate(Resources.Load("AddTowerSpaceBox")) as GameObject;
            newFrame.transform.parent = this.transform;
            newFrame.transform.localPosition = new Vector3(this.MaxAllowableTowers * 95 + 230, 13f, -0.5f);
            newFrame.transform.localScale = new Vector3(0.75f, 0.75f, 1f);

            _boxFrames.Add(newFrame);
        }
    }

    /// <summary>
    /// Destroys the frame objects; the list itself is left in place and CreateBoxFrames replaces
    /// it.
    /// </summary>
    private void DestroyBoxFrames()
    {
        if (_boxFrames != null)
        {
            foreach (GameObject box in _boxFrames)
            {
                Destroy(box);
            }
        }
    }

    private void W3iButton()
    {
        W3iManager.Instance.ShowNativeOfferWall();
	}

    /// <summary>
    /// Handles press-down events: tab switches, the recommended page, the bundle window and
    /// fortress-menu presses. During the consumable or upgrade tutorial, any button whose name
    /// lacks the tutorial's expected button name is ignored. An analytics event is logged for every
    /// button except fortress-menu (fm_) and upgrade-menu (um_) buttons.
    /// </summary>
    public override void ButtonPressed(GUIButton button)
    {
        if (TutorialManager.Instance.Tutorial == Tutorial.Consumable || TutorialManager.Instance.Tutorial == Tutorial.Upgrade)
        {
            if(!button.name.Contains(TutorialManager.Instance.ButtonToBePressed))
            {
                return;
            }
        }

        if(!button.name.Contains("fm_") && !button.name.Contains("um_"))
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("menu name", "PreGame Tower Menu");
            parameters.Add("button name", button.name);

            FlurryLoggingManager.Instance.LogEvent("ButtonPress", parameters);
        }
		// Returns early so the press is not also tested against the tab names below.
		if (button.name.Contains("W3iButton"))
		{
			W3iButton();
			return;
		}
        if (button.name.Contains("AllTabButton"))
        {
            if (TutorialManager.Instance.TutorialState == TutorialState.PressAllTab)
            {
                StartCoroutine(TutorialManager.Instance.NextTutorialState());
            }

            ShowAllTowers();
        }
        else if (button.name.Contains("GeneratorTabButton"))
        {
            ShowGenerators();
        }
        else if (button.name.Contains("OffenseTabButton"))
        {
            ShowOffenseTowers();
        }
        else if (button.name.Contains("DefenceTabButton"))
        {
            ShowDefenseTowers();
        }
        else if (button.name.Contains("DemoTabButton"))
        {
            ShowDemoTowers();
        }
        else if (button.name.Contains("RecommendedTabButton"))
        {
            ShowRecommendedPage();
        }
        else if (button.name.Contains("BundleDeal"))
        {
            ShowBundleWindow();
        }
        else if (button.name.Contains("fm_"))
        {
            // Drops the first three characters, so a button named fm_Repair reaches the fortress
            // menu as Repair.
            string buttonName = button.name.Substring(3, button.name.Length - 3);
            _fortressMenu.ButtonPressed(buttonName);
        }
    }

    /// <summary>
    /// Opens the bundle window as a child of this menu at z -8 and disables the viewport camera
    /// while it is open. The window gets a back reference to this menu and the bundle index chosen
    /// by SetupBundleDeal.
    /// </summary>
    private void ShowBundleWindow()
    {
        if (_bundleWindowPrefab != null)
        {
            GameObject window = Instantiate(_bundleWindowPrefab) as GameObject;

            BundleDealWindowController windowController = window.GetComponent<BundleDealWindowController>();
            if (windowController != null)
            {
                windowController.ParentPregameMenu = this;
                windowController.BundleId = _bundleId;
            }

            window.transform.parent = this.transform;
            window.transform.localPosition = new Vector3(0f, 0f, -8f);

            _viewportCamera.enabled = false;
        }
    }

    /// <summary>
    /// Opens the currency purchase menu at z -6 with the viewport camera off.
    /// GetCurrencyMenuWasClosed turns the camera back on.
    /// </summary>
    private void ShowIAP()
    {
        GameObject IAPMenu = UnityEngine.Object.Instantiate(Resources.Load("GetCurrencyMenu")) as GameObject;
        IAPMenu.transform.parent = this.transform;
        IAPMenu.transform.localPosition = new Vector3(0, 0, -6);

        GetCurrencyMenuController getCurrencyController = IAPMenu.GetComponent<GetCurrencyMenuController>();
        // Removing the handler before adding it keeps it from being subscribed twice.
        getCurrencyController.GetCurrencyMenuClosedEvent -= new Action<GetCurrencyMenuController>(this.GetCurrencyMenuWasClosed);
        getCurrencyController.GetCurrencyMenuClosedEvent += new Action<GetCurrencyMenuController>(this.GetCurrencyMenuWasClosed);

        _viewportCamera.enabled = false;
    }

    /// <summary>
    /// Buys five grenades with the premium price when that price is above zero, otherwise with the
    /// freemium price. The first Spend argument carries the freemium amount and the second the
    /// premium amount. When Spend returns false, nothing is granted, logged or saved. When both
    /// prices are zero, the method does nothing.
    /// </summary>
    private void BuyGrenade()
    {
        if(DataManager.Instance.GrenadePremiumPrice > 0)
        {
            if(!PlayerController.Instance.Spend(0, DataManager.Instance.GrenadePremiumPrice))
            {
                return;
            }

            DataManager.Instance.ConsumableGrenade = DataManager.Instance.ConsumableGrenade + 5;

            AudioController.Instance.PlayCachedSound("sfx_menu_buy", 0.1f);

            Dictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("menu name", "Recommended");
            parameters.Add("price", DataManager.Instance.GrenadePremiumPrice.ToString());

            FlurryLoggingManager.Instance.LogEvent("Bought Grenade", parameters);

            LoginManager.Instance.SaveUserCustomData();
        }
        else if(DataManager.Instance.GrenadeFreemiumPrice > 0)
        {
            if(!PlayerController.Instance.Spend(DataManager.Instance.GrenadeFreemiumPrice, 0))
            {
                return;
            }

            DataManager.Instance.ConsumableGrenade = DataManager.Instance.ConsumableGrenade + 5;

            AudioController.Instance.PlayCachedSound("sfx_menu_buy", 0.1f);

            Dictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("menu name", "Recommended");
            parameters.Add("price", DataManager.Instance.GrenadeFreemiumPrice.ToString());

            FlurryLoggingManager.Instance.LogEvent("Bought Grenade", parameters);

            LoginManager.Instance.SaveUserCustomData();
        }
    }

    /// <summary>
    /// Handles release events for all actions other than tabs. The tutorial filter matches
    /// ButtonPressed, and every release is ignored while a box animation runs. The checks are
    /// ordered on purpose: names containing "AddTowerSpaceBox" or "StashBox" are tested before the
    /// general "Box" test, which would otherwise capture them.
    /// </summary>
    public override void ButtonUnpressed(GUIButton button)
    {
        if (TutorialManager.Instance.Tutorial == Tutorial.Consumable || TutorialManager.Instance.Tutorial == Tutorial.Upgrade)
        {
            if (!button.name.Contains(TutorialManager.Instance.ButtonToBePressed))
            {
                return;
            }
        }

        if(!_isAnimating)
        {
            if (!button.name.Contains("fm_") && !button.name.Contains("um_"))
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();

                parameters.Add("menu name", "PreGame Tower Menu");
                parameters.Add("button name", button.name);

                FlurryLoggingManager.Instance.LogEvent("ButtonPress", parameters);
            }

            if (button.name.Contains("XButton"))
            {
                Destroy(this.gameObject);
            }
            else if (button.name.Contains("AddTowerSpaceBox"))
            {
                if (IAPRequestController.Instance.CanMakePurchases())
                {
                    IAPManager.Instance.TowerSpaceUpgradeEvent -= new Action(this.TransactionResponse);
                    IAPManager.Instance.TowerSpaceUpgradeEvent += new Action(this.TransactionResponse);

                    string sku = "TowerSpaceUpgrade";

                    sku = sku.ToLower();

                    IAPRequestController.Instance.MakePurchase(sku);
                }
            }
            else if(button.name.Contains("BuyGrenade"))
            {
                if (TutorialManager.Instance.TutorialState == TutorialState.PurchaseConsumable)
                {
                    StartCoroutine(TutorialManager.Instance.NextTutorialState());
                }

                this.BuyGrenade();
            }
            else if (button.name.Contains("um_"))
            {
                string buttonName = button.name.Substring(3, button.name.Length - 3);
                _upgradeMenu.ButtonPressed(buttonName);
            }
            else if (button.name.Contains("fm_"))
            {
                string buttonName = button.name.Substring(3, button.name.Length - 3);
                _fortressMenu.ButtonUnpressed(buttonName);
            }
            else if (button.name.Contains("StashBox") || button.name.Contains("GetCurrencyButton"))
            {
                this.ShowIAP();
            }
            else if (button.name.Contains("Box"))
            {
                GUITowerButton towerButton = button as GUITowerButton;
                if (towerButton != null)
                {
                    if (button.name.Contains("Selected"))
                    {
                        if (TutorialManager.Instance.TutorialState != TutorialState.SelectGenerator)
                        {
                            RemoveFromSelection(button);
                        }

                        return;
                    }

                    // With the upgrade menu open, the tap both tries to add the matching grid box
                    // and forwards the press to the upgrade menu.
                    if (_isUpgradeMenuActive)
                    {
                        AddTowerFromUpgradeMenu(button as GUITowerButton);
                        _upgradeMenu.ButtonPressed(button);
                    }
                    else
                    {
                        this.AttemptToAddToSelection(button);
                    }


                    if (TutorialManager.Instance.TutorialState == TutorialState.SelectGenerator)
                    {
                        StartCoroutine(TutorialManager.Instance.NextTutorialState());
                    }

                    return;
                }
            }
            else if (button.name.Contains("PlayButton"))
            {
                if (TutorialManager.Instance.TutorialState == TutorialState.PressPlay)
                {
                    StartCoroutine(TutorialManager.Instance.NextTutorialState());
                }

                PlayButtonPressed();
            }
            else if (button.name.Contains("HeroButton"))
            {
                // The hero menu opens except on campaign level 1 outside the shop, the same
                // condition that disables the upgrade-heroes button.
                if (CampaignManager.Instance.CurrentLevel != 1 || FortressGameManager.Instance.CurrentGameType != GameType.Campaign || this._preGameState == PreGameState.Shop) 
                {
                    GameObject heroMenu = Instantiate(Resources.Load("PreGameHeroMenu")) as GameObject;
                    heroMenu.transform.parent = this.gameObject.transform.parent;
                    heroMenu.transform.localPosition = new Vector3(0, 0, -2);

                    Destroy(this.gameObject);
                }
            }
            else if (button.name.Contains("MenuButton"))
            {
                FortressGameManager.Instance.CurrentGameType = GameType.None;
                FortressGameManager.Instance.CurrentGameMode = GameMode.None;

                Application.LoadLevel("IntroScene");

            }
            else if (button.name.Contains("MapButton"))
            {
                // Started by name, so the ReturnToMap coroutine's name must stay in step with this
                // string.
                StartCoroutine("ReturnToMap");
            }
            else if (button.name.Contains(_upgradeArrowPrefab.name) || button.name.Contains(_upgradeArrowTabPrefab.name))
            {
                GUITowerButton towerButtonFromInfoButton = button.gameObject.transform.parent.GetComponent<GUITowerButton>();
                Tower t;

                if (TowerInfo.Instance.GetTower(towerButtonFromInfoButton.TowerName, out t))
                {
                    _upgradeMenu.SelectTower(t);
                    EnableUpgradeMenu();
                    _upgradeMenu.SelectAvailableTalent();
                }
            }
            else if (button.name.Contains("UpgradeButton"))
            {
                if (TutorialManager.Instance.TutorialState == TutorialState.SelectUpgrade)
                {
                    StartCoroutine(TutorialManager.Instance.NextTutorialState());
                }

                
                // Uses the tower remembered from the last grid tap; after HideUpgradeButton it is
                // NONE, and the menu only opens if GetTower returns a tower.
                Tower t = TowerInfo.Instance.GetTower(_currentUpgradeTower);

                if (t != null)
                {
                    _upgradeMenu.SelectTower(t);
                    EnableUpgradeMenu();
                    _upgradeMenu.SelectAvailableTalent();
                }
            }
            else if (button.name.Contains("UpgradeBack"))
            {
                switch(_currentTowerSelectState)
                {
                    case TowerSelectState.Demo:
                        ShowDemoTowers();
                        break;
                    case TowerSelectState.Defense:
                        ShowDefenseTowers();
                        break;
                    case TowerSelectState.Offense:
                        ShowOffenseTowers();
                        break;
                    case TowerSelectState.Generators:
                        ShowGenerators();
                        break;
                    case TowerSelectState.All:
                        ShowAllTowers();
                        break;
                    case TowerSelectState.Recommended:
                        ShowRecommendedPage();
                        break;
                }

                if (TutorialManager.Instance.TutorialState == TutorialState.ExitUpgradeMenu)
                {
                    StartCoroutine(TutorialManager.Instance.NextTutorialState());
                }
            }
            else if (button.name.Contains("UpgradeTowers"))
            {
                _upgradeMenu.Refresh();
                EnableUpgradeMenu();

                _upgradeMenu.SelectAvailableTalent();
            }
            else if (button.name.Contains("UpgradeFortress"))
            {
                EnableFortressMenu();
            }
            else if (button.name.Contains("UpgradeHeroes"))
            {
                // The hero menu replaces this one under the same parent; in the shop it is
                // switched to its own shop form before this menu is destroyed.
                GameObject tempGameObject = Instantiate(Resources.Load("PreGameHeroMenu")) as GameObject;
                tempGameObject.transform.parent = this.transform.parent;
                tempGameObject.transform.position = this.transform.position;

                if(this._preGameState == PreGameState.Shop)
                {
                    tempGameObject.GetComponent<PreGameHeroMenuController>().TransmogrifyIntoShopMenu();
                }

                Destroy(this.gameObject);
            }
        }
    }

    /// <summary>
    /// Runs after a slot purchase. Old frames are destroyed before MaxAllowableTowers is recomputed
    /// and new frames are built from the new count. The selection array is then resized so live
    /// selections keep their slots.
    /// </summary>
    private void TransactionResponse()
    {
        DestroyBoxFrames();

        FindMaxAllowableTowers();

        CreateBoxFrames();

        ResizeSelectedTowers();
    }

    /// <summary>
    /// Turns the viewport camera back on and unsubscribes from the closing menu, ending the
    /// subscription ShowIAP made.
    /// </summary>
    private void GetCurrencyMenuWasClosed(GetCurrencyMenuController menuController)
    {
        _viewportCamera.enabled = true;

        menuController.GetCurrencyMenuClosedEvent -= new Action<GetCurrencyMenuController>(this.GetCurrencyMenuWasClosed);
    }

    /// <summary>
    /// Enables the loading overlay and waits for the end of the frame before tearing down, so the
    /// frame with the overlay enabled finishes first. It then clears the game type and mode, resets
    /// time scale and tutorial state, unloads the level and loads the map scene.
    /// </summary>
    private IEnumerator ReturnToMap()
    {
        LoadingMenuController.Instance.Enable();
        yield return new WaitForEndOfFrame();

        FortressGameManager.Instance.CurrentGameType = GameType.None;
        FortressGameManager.Instance.CurrentGameMode = GameMode.None;

        GameOptions.Instance.ResetTimeScale();

        TutorialManager.ResetTutorial();
        TutorialManager.DestroyInstance();
        CampaignManager.UnloadCurrentLevel();
        Application.LoadLevel("MapScene");
    }

    /// <summary>
    /// Restores idle state and the viewport camera and subscribes the touch handlers again.
    /// </summary>
    private void SubMenuClosed()
    {
        FortressGameManager.Instance.GameState = GameState.IDLE;
        _viewportCamera.enabled = true;

        InteractionController.Instance.ScreenTouchBeganEvent += this.TouchBeganEvent;
        InteractionController.Instance.ScreenTouchMovedEvent += this.TouchMovedEvent;
        InteractionController.Instance.ScreenTouchEndedEvent += this.TouchEndedEvent;
    }

    /// <summary>
    /// Each tab method follows the same steps: hide everything, record the tab so UpgradeBack can
    /// return to it, set the title, point _currentTowers at the category array, and lay it out.
    /// </summary>
    private void ShowAllTowers()
    {
        HideAllTowers();
        _currentTowerSelectState = TowerSelectState.All;
        _titleText.text = "ALL TOWERS";
        _currentTowers = _allTowers;

        ShowCurrentTowers();
    }

    private void ShowGenerators()
    {
        HideAllTowers();
        _currentTowerSelectState = TowerSelectState.Generators;
        _titleText.text = "GENERATOR TOWERS";
        _currentTowers = _generatorTowers;

        ShowCurrentTowers();
    }

    private void ShowOffenseTowers()
    {
        HideAllTowers();
        _currentTowerSelectState = TowerSelectState.Offense;
        _titleText.text = "OFFENSIVE TOWERS";
        _currentTowers = _offenseTowers;

        ShowCurrentTowers();
    }

    private void ShowDefenseTowers()
    {
        _currentTowerSelectState = TowerSelectState.Defense;
        HideAllTowers();
        _titleText.text = "DEFENSIVE TOWERS";
        _currentTowers = _defenceTowers;

        ShowCurrentTowers();
    }

    private void ShowDemoTowers()
    {
        _currentTowerSelectState = TowerSelectState.Demo;
        HideAllTowers();
        _titleText.text = "DEMOLITION TOWERS";
        _currentTowers = _demoTowers;

        ShowCurrentTowers();
    }

    /// <summary>
    /// Lays out _currentTowers in a four-column grid and resets the scroll bounds. Box i sits at x
    /// = i % 4 * 165 + 65 and y = (i / 4) * -130 + 10; for example, box 5 lands at (230, -120).
    /// Each box's text shows the tower cost, or "00" when TowerInfo has no entry.
    /// </summary>
    private void ShowCurrentTowers()
    {
        if (_currentTowers == null)
        {
            return;
        }

        for (int i = 0; i < _currentTowers.Length; i++)
        {
            if (_preGameState == PreGameState.TowerSelect || _preGameState == PreGameState.Shop)
            {
                Tower tower;
                if (TowerInfo.Instance.GetTower(_currentTowers[i].GetComponent<GUITowerButton>().TowerName, out tower))
                {
                    _currentTowers[i].GetComponentInChildren<TextMesh>().text = tower.Cost.ToString();
                }
                else
                {
                    _currentTowers[i].GetComponentInChildren<TextMesh>().text = "00";
                }

                Vector3 pos = new Vector3();
                pos.x = i % 4 * 165 + 65;
                pos.y = (i / 4) * -130 + 10;
                pos.z = -0.2f;
                _currentTowers[i].transform.localPosition = pos;
            }
        }

        // The scroll position starts at the bottom bound, so the first drag can only move the
        // boxes upward. With 10 boxes, the bottom is ((9 / 4) - 1) * -140 + 10 = -130, which
        // allows 140 units of travel up to the top bound of 10.
        _scrollBoundsTop = 10;
        _scrollBoundsBottom = ((_currentTowers.Length - 1) / 4 - 1) * -140 + 10;
        _currentScrollPosition = _scrollBoundsBottom;
    }

    /// <summary>
    /// Pushes every box to local z -20 and closes the fortress menu, upgrade menu, recommended
    /// page, upgrade button and highlight. It also clears _isUpgradeMenuActive, so every tab switch
    /// leaves the submenus closed.
    /// </summary>
    private void HideAllTowers()
    {
        _isUpgradeMenuActive = false;

        foreach (GameObject tower in _allTowers)
        {
            Vector3 lp = tower.transform.localPosition;
            lp.z = -20f;
            tower.transform.localPosition = lp;
        }

        DisableFortressMenu();
        DisableUpgradeMenu();
        HideRecommendedPage();
        HideUpgradeButton();

        if (_towerHighlight != null)
        {
            _towerHighlight.transform.position = new Vector3(-500f, -500f, -500f);
        }
    }

    /// <summary>
    /// Touch handling is skipped on the recommended page. A touch arms scrolling only when its
    /// world point falls inside the scroll area shifted by the camera's x. The start position is
    /// kept in screen coordinates to compare against the threshold.
    /// </summary>
    private void TouchBeganEvent(InteractionController.ICTouch touch)
    {
        if (_currentTowerSelectState != TowerSelectState.Recommended)
        {
            Vector3 point = this._camera.ScreenToWorldPoint(touch.position);

            Rect scrollBounds = this._scrollArea;
            scrollBounds.x = scrollBounds.x + this._camera.transform.position.x;

            if (point.x > scrollBounds.xMin && point.x < scrollBounds.xMax && point.y > scrollBounds.yMin && point.y < scrollBounds.yMax)
            {
                this._canStartScrolling = true;
                this._scrollStartPosition = touch.position;
            }
        }
    }

    private void TouchMovedEvent(InteractionController.ICTouch touch)
    {
        if (_currentTowerSelectState != TowerSelectState.Recommended)
        {
            // Once a drag passes the threshold, ReleaseButtons lets go of the box under the
            // finger, so the drag is not also taken as a tap.
            if (_canStartScrolling && !_isScrolling && Vector2.Distance(_scrollStartPosition, touch.position) > _scrollStartThreshold)
            {
                _isScrolling = true;
                this.gameObject.GetComponent<GUIController>().ReleaseButtons();
            }

            if (_isScrolling)
            {
                // The delta is clamped so the running position stays within the bounds; at
                // position -20 with top 10, a delta of 50 becomes 30. Every box in _currentTowers
                // then moves by the clamped amount.
                float yOffset = touch.deltaPosition.y * _scrollSpeedMultiplier;

                if (_currentScrollPosition + yOffset > _scrollBoundsTop)
                {
                    yOffset = _scrollBoundsTop - _currentScrollPosition;
                }

                if (_currentScrollPosition + yOffset < _scrollBoundsBottom)
                {
                    yOffset = _scrollBoundsBottom - _currentScrollPosition;
                }

                _currentScrollPosition += yOffset;

                foreach (GameObject tower in _currentTowers)
                {
                    Vector3 lp = tower.transform.localPosition;
                    lp.y += yOffset;
                    tower.transform.localPosition = lp;
                }
            }
        }
    }

    /// <summary>
    /// Ends scrolling and disarms it, so each new drag must start inside the scroll area again.
    /// </summary>
    private void TouchEndedEvent(InteractionController.ICTouch touch)
    {
        if (_currentTowerSelectState != TowerSelectState.Recommended)
        {
            this._isScrolling = false;
            this._canStartScrolling = false;
        }
    }

    /// <summary>
    /// Enables the grid box whose TowerName matches the removed bar icon, undoing the disable that
    /// AttemptToAddToSelection applies when the tower has no enum.
    /// </summary>
    private void ReEnableDeseletedIcon(GUIButton icon)
    {
        if (icon is GUITowerButton)
        {
            string s = (icon as GUITowerButton).TowerName;

            foreach (GameObject ob in _allTowers)
            {
                GUITowerButton btn = ob.GetComponent<GUITowerButton>();

                if (btn.TowerName == s)
                {
                    btn.enable();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Destroys the first child whose name contains "UpgradeArrow" and stops there.
    /// </summary>
    private void RemoveUpgradeButton(GameObject tower)
    {
        for (int i = 0; i < tower.transform.childCount; i++)
        {
            Transform childTransform = tower.transform.GetChild(i);

            if (childTransform.name.Contains("UpgradeArrow"))
            {
                Destroy(childTransform.gameObject);
                break;
            }
        }
    }

    /// <summary>
    /// Subscribes the three touch handlers again.
    /// </summary>
    private void InfoPannelClosed()
    {
        InteractionController.Instance.ScreenTouchBeganEvent += this.TouchBeganEvent;
        InteractionController.Instance.ScreenTouchMovedEvent += this.TouchMovedEvent;
        InteractionController.Instance.ScreenTouchEndedEvent += this.TouchEndedEvent;
    }

    /// <summary>
    /// Puts a box into the next bar slot at once, with no animation. It adds the "Selected" suffix
    /// so a later tap removes it, shows the cost, and strips the arrow. It does not add to
    /// _selectedTowersEnums.
    /// </summary>
    private void AddDirectlyToBar(GameObject icon)
    {
        icon.name += "Selected";

        Tower t;
        if (TowerInfo.Instance.GetTower(icon.GetComponent<GUITowerButton>().TowerName, out t))
        {
            icon.GetComponentInChildren<TextMesh>().text = t.Cost.ToString();
        }
        else
        {
            icon.GetComponentInChildren<TextMesh>().text = "00";
        }

        RemoveUpgradeButton(icon);
        _selectedTowers[_numberOfSelectedTowers] = icon;
        _numberOfSelectedTowers++;

        CheckMinTowers();
    }

    /// <summary>
    /// Handles a tap on a grid box. A box for sale opens the upgrade menu instead of selecting.
    /// Otherwise, outside the shop, with a free slot and the tower not yet chosen, two clones are
    /// made and flown to the next bar slot. The tap is then remembered, so a second tap on the same
    /// tower opens the upgrade menu.
    /// </summary>
    public void AttemptToAddToSelection(GUIButton icon)
    {
        TowerName towerName = TowerName.NONE;

        GUITowerButton towerButton = icon as GUITowerButton;
        Tower tower = towerButton.GetTower;

        towerName = towerButton.GetTower.TowerNameEnum;

        // The highlight is parked before any early return, so a for-sale tap leaves no highlight
        // behind.
        if (_towerHighlight != null)
        {
            _towerHighlight.parent = icon.transform.parent;
            _towerHighlight.position = new Vector3(-500f, -500f, -500f);
        }

        if (towerButton.IsPurchaseTower && !_isUpgradeMenuActive)
        {
            _currentUpgradeTower = tower.TowerNameEnum;
            _upgradeMenu.SelectTower(tower);
            EnableUpgradeMenu();
            _upgradeMenu.SelectAvailableTalent();
            return;
        }

        if (_preGameState != PreGameState.Shop && _numberOfSelectedTowers < _selectedTowers.Length && !_selectedTowersEnums.Contains(towerName))
        {
            // The clone parented to the icon flies over the grid and is destroyed on arrival. The
            // clone parented to this menu becomes the bar entry stored in _selectedTowers. Both
            // have their upgrade arrows removed.
            GameObject withUpgradeButton = UnityEngine.Object.Instantiate(icon.gameObject) as GameObject;
            GameObject withoutUpgradeButton = UnityEngine.Object.Instantiate(icon.gameObject) as GameObject;

            RemoveUpgradeButton (withUpgradeButton);
            RemoveUpgradeButton (withoutUpgradeButton);
            
            AudioController.Instance.PlayCachedSound(this._addTowerSound, 0.1f);

			withUpgradeButton.transform.parent = icon.transform;
			
			
			
			Vector3 tempPos;
			// With the upgrade menu open, the tapped box may not be visible, so the flight starts
			// from the fixed point (250, 243).
			if (_isUpgradeMenuActive)
			{
				tempPos = new Vector3( 250f, 243f, icon.transform.position.z);
			}
			else
			{
				tempPos =  icon.transform.position;
			}
			
			
			tempPos.z -= 2f;
			withUpgradeButton.transform.position = tempPos;
	
            withoutUpgradeButton.transform.parent = this.gameObject.transform;
            tempPos.z = this.gameObject.transform.position.z - 0.6f;

            withoutUpgradeButton.transform.position = tempPos;

            // The slot is claimed before the animation starts, and the count is incremented below,
            // so a quick second tap gets the next slot rather than the same one.
            _selectedTowers[_numberOfSelectedTowers] = withoutUpgradeButton;
            StartCoroutine(AnimateToSelection(withUpgradeButton, withoutUpgradeButton, _numberOfSelectedTowers, false));

            if (towerName != TowerName.NONE)
            {
                _selectedTowersEnums.Add(tower.TowerNameEnum);
            }
            else
            {
                icon.disable();
            }

            _numberOfSelectedTowers++;

            CheckMinTowers();
        }

        if (tower != null)
        {
            if (!_isUpgradeMenuActive)
            {
                ShowUpgradeButton();
            }

            Vector3 pos = icon.transform.position;
            pos.z += 0.15f;
            _towerHighlight.position = pos;
            _towerHighlight.parent = icon.transform;

            // A second tap on the same tower (equal to the tower remembered from the last tap)
            // opens its upgrade menu; a first tap only shows the upgrade button and moves the
            // highlight.
            if (_currentUpgradeTower == tower.TowerNameEnum && !_isUpgradeMenuActive)
            {
                _upgradeMenu.SelectTower(tower);
                EnableUpgradeMenu();
                _upgradeMenu.SelectAvailableTalent();
            }

            _currentUpgradeTower = tower.TowerNameEnum;
        }
    }

    /// <summary>
    /// Ignores towers the player does not own. Otherwise it finds the grid box whose name contains
    /// the tower's box prefab name and runs the normal add path on it.
    /// </summary>
    private void AddTowerFromUpgradeMenu(GUITowerButton button)
    {
        if (DataManager.Instance.OwnsTower(button.GetTower.TowerNameEnum) == false)
        {
            return;
        }

        foreach (GameObject ob in _allTowers)
        {
            if (ob.name.Contains(button.GetTower.BoxPrefabName))
            {
                this.AttemptToAddToSelection(ob.GetComponent<GUIButton>());
                break;
            }
        }
    }

    /// <summary>
    /// Moves the icons toward bar slot index at _iconMoveSpeed per second, capping each step at the
    /// remaining distance so they stop on the target. The bottom icon is nudged 0.1 closer on z
    /// during the flight and returned on arrival, then gets the "Selected" suffix. Fresh selections
    /// get a new upgrade arrow tab; shifted or preselected entries do not.
    /// </summary>
    private IEnumerator AnimateToSelection(GameObject topIcon, GameObject bottomIcon, int index, bool isPreselected = false)
    {
        _isAnimating = true;
        bottomIcon.transform.position += new Vector3(0f, 0f, -0.1f);

        Vector2 destination;

        // Slot x uses the same 95-unit spacing and 230 offset as CreateBoxFrames, plus the
        // camera's x; for slot 2 with the camera at 0, the target is (420, 573).
        destination = new Vector2 (index * 95 + 230 + this._camera.transform.position.x, 573f);
		

        Vector2 bottomPosition = new Vector2(bottomIcon.transform.position.x, bottomIcon.transform.position.y);

        float totalDistance = Mathf.Abs(Vector2.Distance(destination, bottomPosition));
        // Scaling only happens when the icon's scale is more than 0.1 away from 0.75; a scale of 1
        // differs by 0.25, so it shrinks during the flight.
        bool needsToScale = Mathf.Abs(0.75f - bottomIcon.transform.localScale.x) > 0.1f;

        while (Vector2.Distance(bottomPosition, destination) > 0.1f)
        {
            Vector2 direction = (destination - bottomPosition).normalized;
            float distance = _iconMoveSpeed * Time.deltaTime;

            if (distance > Vector2.Distance(bottomPosition, destination))
            {
                distance = Vector2.Distance(bottomPosition, destination);
            }

            Vector2 move = direction * distance;
            Vector3 move3d = new Vector3(move.x, move.y, 0f); 

            if (topIcon != null)
            {
                topIcon.transform.position += move3d;
            }

            bottomIcon.transform.position += move3d;
            bottomPosition = new Vector2(bottomIcon.transform.position.x, bottomIcon.transform.position.y);

            if (needsToScale)
            {
                float distanceLeft = Mathf.Abs(Vector2.Distance(destination, bottomPosition));
                // Scale falls linearly from 1 to 0.75 with the remaining distance; at halfway,
                // 0.25 * 0.5 + 0.75 gives 0.875.
                float scaleSize = 0.25f * (distanceLeft / totalDistance) + 0.75f;
                bottomIcon.transform.localScale = new Vector3(scaleSize, scaleSize, 1f);
            }

            yield return null;
        }

        if (topIcon != null)
        {
            Destroy(topIcon);
        }

        bottomIcon.name += "Selected";

        bottomIcon.transform.position += new Vector3(0f, 0f, 0.1f);

        _isAnimating = false;

        if (!isPreselected)
        {
            GameObject upgradeArrowTab = UnityEngine.Object.Instantiate(this._upgradeArrowTabPrefab) as GameObject;
            upgradeArrowTab.transform.position = bottomIcon.transform.position;
            upgradeArrowTab.transform.parent = bottomIcon.transform;

            upgradeArrowTab.name = "UpgradeArrow";
        }
    }

    /// <summary>
    /// Places the icon 100 units above its slot at 0.75 scale and drops it into the slot at a fifth
    /// of _iconMoveSpeed. The icon is then marked "Selected" and given an upgrade arrow tab.
    /// </summary>
    private IEnumerator AnimatePreselect(GameObject icon, int index)
    {
        _isAnimating = true;

        Vector2 destination = new Vector2(index * 95 + 230 + this._camera.transform.position.x, 573f);
        Vector2 iconPosition = destination + new Vector2(0f, 100f);
        icon.transform.position = new Vector3(iconPosition.x, iconPosition.y, icon.transform.position.z);
        float totalDistance = Mathf.Abs(Vector2.Distance(iconPosition, destination));
        icon.transform.localScale = new Vector3(.75f, .75f, 1f);

        while (totalDistance > .1f)
        {
            Vector2 direction = (destination - iconPosition).normalized;

            float distance = _iconMoveSpeed * Time.deltaTime * 0.2f;

            if (distance > totalDistance)
            {
                distance = totalDistance;
            }

            Vector2 move = direction * distance;
            Vector3 move3d = new Vector3(move.x, move.y, 0f);

            icon.transform.position += move3d;

            yield return null;

            iconPosition = new Vector2(icon.transform.position.x, icon.transform.position.y);
            totalDistance = Mathf.Abs(Vector2.Distance(iconPosition, destination));
        }

        icon.name += "Selected";

        _isAnimating = false;

        GameObject upgradeArrowTab = UnityEngine.Object.Instantiate(this._upgradeArrowTabPrefab) as GameObject;
        upgradeArrowTab.transform.position = icon.transform.position;
        upgradeArrowTab.transform.parent = icon.transform;

        upgradeArrowTab.name = "UpgradeArrow";
    }

    /// <summary>
    /// Removes a bar icon. The tower leaves _selectedTowersEnums, the count drops, and every later
    /// entry shifts one slot left and animates to its new position. For example, removing slot 1 of
    /// 4 moves entries 2 and 3 into slots 1 and 2. The matching grid box is re-enabled and the bar
    /// icon destroyed.
    /// </summary>
    private void RemoveFromSelection(GUIButton icon)
    {
        if (icon == null)
        {
            return;
        }

        GUITowerButton towerButton = icon.GetComponent<GUITowerButton>();
        Tower t;

        if (towerButton != null && TowerInfo.Instance.GetTower(towerButton.TowerName, out t))
        {
            if (_selectedTowersEnums.Contains(t.TowerNameEnum))
            {
                _selectedTowersEnums.Remove(t.TowerNameEnum);
            }
        }

        // Stays 0 when the icon is not among the live entries, so the shift then starts from the
        // first slot.
        int iconIndex = 0;

        for (int i = 0; i < _numberOfSelectedTowers; i++)
        {
            if (_selectedTowers[i] == icon.gameObject)
            {
                iconIndex = i;
                break;
            }
        }

        AudioController.Instance.PlayCachedSound(this._removeTowerSound, 0.1f);

        // The count drops before CheckMinTowers runs so the next button reflects the smaller
        // selection.
        _numberOfSelectedTowers--;
        this.CheckMinTowers();

        for (int i = iconIndex; i < _numberOfSelectedTowers; i++)
        {
            _selectedTowers[i] = _selectedTowers[i + 1];
            StartCoroutine(AnimateToSelection(null, _selectedTowers[i], i, true));
        }

        ReEnableDeseletedIcon(icon);
        Destroy(icon.gameObject);
    }

    /// <summary>
    /// In multiplayer, the selected box prefab names are stored in MultiplayerTowers and their
    /// arrows are removed, ahead of MultiplayerWaitExitCallBack adding tabs back. A player with no
    /// wins or losses is sent to the AI match scene as a campaign game in multiplayer mode; other
    /// players stay in multiplayer. The wait menu then opens over the recommended page. In
    /// TowerSelect outside multiplayer, the game starts directly.
    /// </summary>
    private void PlayButtonPressed()
    {
        if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
        {
            if (_numberOfSelectedTowers > 0)
            {
                string[] towerIds = new String[_numberOfSelectedTowers];

                FortressGameManager.Instance.MultiplayerTowers = null;

                for (int i = 0; i < _numberOfSelectedTowers; i++)
                {
                    GUITowerButton tower = _selectedTowers[i].GetComponent<GUITowerButton>();

                    towerIds[i] = tower.GetTower.BoxPrefabName;

                    RemoveUpgradeButton(tower.gameObject);
                }

                FortressGameManager.Instance.MultiplayerTowers = towerIds;

            }

            DataManager.Instance.SaveDataLocally();

            if (DataManager.Instance.Wins + DataManager.Instance.Losses == 0)
            {
                FortressGameManager.Instance.IsMultiplayerAIMatch = true;
                FortressGameManager.Instance.CurrentGameType = GameType.Campaign;
                FortressGameManager.Instance.CurrentGameMode = GameMode.Multiplayer;
                MatchMaking.Instance.SinglePlayerStarted();
                Application.LoadLevel("MultiplayerAI");
            }
            else
            {
                FortressGameManager.Instance.IsMultiplayerAIMatch = false;
                FortressGameManager.Instance.CurrentGameType = GameType.Multiplayer;
                FortressGameManager.Instance.CurrentGameMode = GameMode.Multiplayer;
            }

			ShowRecommendedPage();

			GameObject waitingEnemy =  Instantiate(Resources.Load("MultiplayerSelectMenu")) as GameObject;
			waitingEnemy.transform.parent = this.transform;
			waitingEnemy.transform.localPosition = new Vector3(0,0,-3);
        }
        else if (_preGameState == PreGameState.TowerSelect)
        {
            StartGame();
        }
    }

    /// <summary>
    /// Outside multiplayer, it gives the in-game HUD a copy of the live selections and stores their
    /// box prefab names in MultiplayerTowers, which Start reads back as the next preselection. It
    /// then destroys this menu and unloads the start-game content. Local data is saved in every
    /// game type.
    /// </summary>
    private void StartGame()
    {
        if (FortressGameManager.Instance.CurrentGameType != GameType.Multiplayer)
        {
            GameObject[] towers = new GameObject[_numberOfSelectedTowers];

            for (int i = 0; i < _numberOfSelectedTowers; i++)
            {
                towers[i] = _selectedTowers[i];
            }

            GameOptions.Instance.ResetTimeScale();

            GameObject gameHud = UnityEngine.Object.Instantiate(Resources.Load("InGameHUD")) as GameObject;
            gameHud.transform.parent = this.transform.parent;
            gameHud.transform.localPosition = Vector3.zero;

            gameHud.GetComponent<GameHUDMenuController>().Towers = towers;

            if (_numberOfSelectedTowers > 0)
            {
                string[] towerIds = new String[_numberOfSelectedTowers];

                FortressGameManager.Instance.MultiplayerTowers = null;

                for (int i = 0; i < _numberOfSelectedTowers; i++)
                {
                    GUITowerButton tower = _selectedTowers[i].GetComponent<GUITowerButton>();

                    towerIds[i] = tower.GetTower.BoxPrefabName;

                    RemoveUpgradeButton(tower.gameObject);
                }

                FortressGameManager.Instance.MultiplayerTowers = towerIds;

            }

            Destroy(this.gameObject);

            LoadingManager.Instance.UnloadAllStartGame();
        }

        DataManager.Instance.SaveDataLocally();
    }

    /// <summary>
    /// Places the stored towers into the bar on entry, except on campaign 1 levels 1 and 2 outside
    /// multiplayer. A box matches when its name starts with a stored prefab name, and each box is
    /// taken once. Each copy starts parked at (1000, 1000) before AnimatePreselect drops it into
    /// slot i.
    /// </summary>
    private void PreselectTowers()
    {
        if (PreselectedTowers != null)
        {
            bool isFirstLevel = CampaignManager.Instance.CurrentCampaign == 1;
            bool areFirstTwoLevels = CampaignManager.Instance.CurrentLevel == 1 || CampaignManager.Instance.CurrentLevel == 2;
            bool isMultiplayer = FortressGameManager.Instance.CurrentGameMode == GameMode.Multiplayer;

            if (!isFirstLevel || !areFirstTwoLevels || isMultiplayer)
            {
                List<GameObject> playerTowerPrefabs = new List<GameObject>();

                foreach (string name in PreselectedTowers)
                {
                    foreach (GameObject tower in _allTowers)
                    {
                        if (tower.name.StartsWith(name) && !playerTowerPrefabs.Contains(tower))
                        {
                            playerTowerPrefabs.Add(tower);
                        }
                    }
                }

                for (int i = 0; i < playerTowerPrefabs.Count; i++)
                {
                    GameObject animationObj = UnityEngine.Object.Instantiate(playerTowerPrefabs[i]) as GameObject;
                    this.RemoveUpgradeButton(animationObj);
                    animationObj.transform.parent = this.gameObject.transform;
                    animationObj.transform.localPosition = new Vector3(1000f, 1000f, -0.5f);

                    TowerName towerName = TowerName.NONE;
                    towerName = animationObj.GetComponent<GUITowerButton>().GetTower.TowerNameEnum;

                    _selectedTowers[_numberOfSelectedTowers] = animationObj;

                    if (towerName != TowerName.NONE)
                    {
                        _selectedTowersEnums.Add(towerName);
                    }
                    else
                    {
                        animationObj.GetComponent<GUITowerButton>().disable();
                    }

                    _numberOfSelectedTowers++;
                    CheckMinTowers();
                    StartCoroutine(AnimatePreselect(animationObj, i));
                }
            }
        }
    }

    /// <summary>
    /// Moves the selected bar icons under the object named "MultiplayerTowers" and asks the
    /// MultiplayerMenuController on that object's grandparent to build its frames.
    /// </summary>
    private void SetMultiplayerTowers()
    {
        this._multiplayerTowers = GameObject.Find("MultiplayerTowers");

        if (_preGameState == PreGameState.TowerSelect)
        {
            for (int i = 0; i < _numberOfSelectedTowers; i++)
            {
                _selectedTowers[i].transform.parent = this._multiplayerTowers.transform;
            }

            this._multiplayerTowers.transform.parent.parent.GetComponent<MultiplayerMenuController>().CreateBoxFrames();
        }
    }

    /// <summary>
    /// Repopulates talents and rewrites the cost text on every grid box and every live bar entry,
    /// so the display follows changed costs.
    /// </summary>
    public void UpdateText()
    {
        TowerInfo.Instance.PopulateTalents();

        foreach (GameObject button in this._allTowers)
        {
            Tower t;
            GUITowerButton towerButton = button.GetComponent<GUITowerButton>();

            if (towerButton != null && TowerInfo.Instance.GetTower(towerButton.TowerName, out t))
            {
                TextMesh textMesh = towerButton.GetComponentInChildren<TextMesh>();

                if (textMesh != null)
                {
                    textMesh.text = t.Cost.ToString();
                }
            }
        }

        for (int i = 0; i < this._numberOfSelectedTowers; i++)
        {
            Tower t = _selectedTowers[i].GetComponent<GUITowerButton>().GetTower;
            _selectedTowers[i].GetComponentInChildren<TextMesh>().text = t.Cost.ToString();
        }
    }

    /// <summary>
    /// Puts an upgrade arrow tab back on each live bar entry.
    /// </summary>
    private void MultiplayerWaitExitCallBack(PopupMenuController popupMenuController)
    {
        for (int i = 0; i < this._numberOfSelectedTowers; i++)
        {
            GameObject upgradeArrowTab = UnityEngine.Object.Instantiate(this._upgradeArrowTabPrefab) as GameObject;
            upgradeArrowTab.transform.position = this._selectedTowers[i].transform.position;
            upgradeArrowTab.transform.parent = this._selectedTowers[i].transform;
            upgradeArrowTab.name = "UpgradeArrow";
        }
    }

    /// <summary>
    /// Switches this menu to the shop. It destroys the play, map and hero controls, the hero box's
    /// parent and the top plank, and adds an XButton, which ButtonUnpressed handles by destroying
    /// the menu. The destroyed fields are not nulled, so this should run once.
    /// </summary>
    public void TransmogrifyIntoShopMenu()
    {
        this._preGameState = PreGameState.Shop;

        Destroy(this._playButton.gameObject);
        Destroy(this._mapButton.gameObject);
        Destroy(this._heroBox.transform.parent.gameObject);
        Destroy(this._heroButton.gameObject);
        Destroy(this._topPlank);

        GameObject closeButton = UnityEngine.Object.Instantiate(Resources.Load("XButton")) as GameObject;
        closeButton.transform.parent = this.transform;
        closeButton.transform.localPosition = new Vector3(80f, -10f, -0.8f);
    }

    /// <summary>
    /// The grid page being shown; Recommended turns off touch scrolling, and UpgradeBack uses the
    /// value to return to the same page.
    /// </summary>
    private enum TowerSelectState
    {
        Recommended,
        All,
        Generators,
        Offense,
        Defense,
        Demo
    }
}
