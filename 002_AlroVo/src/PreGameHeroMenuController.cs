/*
 * Drives the pre-game hero screen, where the player picks a hero and one of its two weapons. Start
 * reads tower ownership from DataManager to mark each hero tile found or missing, lays the tiles
 * out in a two-column grid and restores the stored selection. In some first campaign levels it
 * then forces a hero and leaves at once. Button releases are dispatched by substrings of the
 * button name, and names containing "hm_" are forwarded to the upgrade menu controller. Touches
 * from InteractionController scroll the tiles vertically, clamped to bounds set during layout. The
 * chosen hero is kept on FortressGameManager, and hidden elements are moved to (-500,-500,-500)
 * rather than deactivated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PreGameHeroMenuController : IButtonListener
{
    [SerializeField]
    private TextMesh _titleText;
    
    [SerializeField]
    private tk2dSprite _heroBox;
    
    [SerializeField]
    private tk2dSprite _weaponConfirmSprite;
    
    /// <summary>
    /// Disabled in Start and enabled by each SelectHero(string) call outside shop mode, except the
    /// Tillman mortar while it is still for sale.
    /// </summary>
    [SerializeField]
    private GUIButton _playButton;
    
    /// <summary>
    /// Awake moves this offscreen in multiplayer so the menu button can take its place.
    /// </summary>
    [SerializeField]
    private GUIButton _mapButton;

    [SerializeField]
    private GameObject _topPlank;
    
    // Hero Highlight Rectangles
    [SerializeField]
    private GameObject _heroSelectCover;
    
    [SerializeField]
    private GameObject _heroWeaponSelectCover;
    
    [SerializeField]
    private HeroSpriteController _oliverHeroSprite;
    
    [SerializeField]
    private HeroSpriteController _grahamHeroSprite;
    
    [SerializeField]
    private HeroSpriteController _astoriaHeroSprite;
    
    [SerializeField]
    private HeroSpriteController _riggsHeroSprite;
    
    [SerializeField]
    private HeroSpriteController _tillmanHeroSprite;
    
    [SerializeField]
    private Camera _viewportCamera;
    
    [SerializeField]
    private Rect _scrollArea;
    
    [SerializeField]
    private float _scrollStartThreshold;
    
    [SerializeField]
    private GameObject[] _heroTowersPrefab;
    private GameObject[] _heroTowers;
    /// <summary>
    /// The set that ShowCurrentTowers lays out and TouchMovedEvent scrolls; in this class it is
    /// only ever assigned _heroTowers.
    /// </summary>
    private GameObject[] _currentTowers;
    
    [SerializeField]
    private float _iconMoveSpeed;
    
    [SerializeField]
    private Transform _heroUpgradeMenuTransform;
    
    [SerializeField]
    private HeroUpgradeMenuController _heroUpgradeMenuController;
    
    [SerializeField]
    private Vector3 _heroUpgradeMenuPosition;
    
    [SerializeField]
    private Transform _upgradeButton;
    
    [SerializeField]
    private Transform _menuButton;
    
    [SerializeField]
    private float _scrollSpeedMultiplier = 1.0f;
    
    [SerializeField]
    private string _heroesText = "HEROES";
    
    /// <summary>
    /// Cached copy of _upgradeButton's starting localPosition.
    /// </summary>
    private Vector3 _upgradeButtonPosition;
    private GameObject _multiplayerTowers;
    /// <summary>
    /// True while the upgrade panel is open. All three touch handlers do nothing then, so the
    /// scroll flags keep whatever values they had.
    /// </summary>
    private bool _scrollingDisabled;
    /// <summary>
    /// Scrolling has two phases: a touch inside _scrollArea sets _canStartScrolling, and moving
    /// past _scrollStartThreshold then sets _isScrolling.
    /// </summary>
    private bool _canStartScrolling;
    private bool _isScrolling;
    /// <summary>
    /// Top and bottom bound for _currentScrollPosition, which tracks the vertical offset applied to
    /// the tiles since the last layout.
    /// </summary>
    private float _scrollBoundsTop;
    private float _scrollBoundsBottom;
    private float _currentScrollPosition;
    private Vector2 _scrollStartPosition;
    /// <summary>
    /// Set by TransmogrifyIntoShopMenu. It stops SelectHero touching objects that shop mode
    /// destroyed, and makes the X button rebuild a shop menu.
    /// </summary>
    private bool _isShopMenu;
    /// <summary>
    /// Main camera, used to convert touch positions to world space for the _scrollArea test.
    /// </summary>
    private Camera _camera;
    /// <summary>
    /// Name of the hero button released last; releasing the same button twice in a row opens the
    /// upgrade panel.
    /// </summary>
    private string _lastButtonName = string.Empty;
    
    public string[] HeroTowerPrefabNames
    {
        get;
        set;
    }
    
    void Start() 
    {
        LoginManager.Instance.UpdateEconomy(false);
        
        // This must be cached before ShowHeros below runs. ShowHeros calls HideAllTowers, which
        // calls HideUpgradeMenu, which calls ShowUpgradeButton, and that reads this field.
        _upgradeButtonPosition = _upgradeButton.localPosition;
        _camera = CameraManager.MainCamera;
        _weaponConfirmSprite.renderer.enabled = false;
        // Setup
        FortressGameManager.Instance.IsReady = false;
        _canStartScrolling = false;
        _isScrolling = false;
        // Stays disabled until SelectHero at the end of setup enables it.
        _playButton.disable();
        FortressGameManager.Instance.GameState = SkyVuEngine.Core.Enums.GameState.Loading;
        // These handlers are removed in OnDestroy. Every exit from this menu destroys its game
        // object or loads a scene.
        InteractionController.Instance.ScreenTouchBeganEvent += TouchBeganEvent;
        InteractionController.Instance.ScreenTouchMovedEvent += TouchMovedEvent;
        InteractionController.Instance.ScreenTouchEndedEvent += TouchEndedEvent;
        // Must run before ShowHeros, because it fills _heroTowers, which ShowCurrentTowers lays
        // out.
        GetAvailableHeros();
        
        _currentTowers = _heroTowers;
        ShowHeros();
        // The enum name is lowercased by SelectHero, so for example HeroEnum.TillmanPhatMan
        // becomes "tillmanphatman" and matches its case.
        SelectHero(FortressGameManager.Instance.SelectedHero.ToString());
        // Moves the highlight covers to the stored weapon and points the upgrade menu at that
        // hero's sprite.
        HighlightHeroWeapon(FortressGameManager.Instance.SelectedHero);
        
        //If in campaign mode, automaticall go to level
        if (FortressGameManager.Instance.CurrentGameMode == SkyVuEngine.Core.Enums.GameMode.Campaign)
        {                        
            // Forced paths: campaign 1 level 1 starts the game directly, and campaign 1 level 2
            // and level 1 of campaigns 2 and 3 skip to the tower menu with a fixed hero. Any other
            // campaign level stays on this screen.
            if (CampaignManager.Instance.CurrentCampaign == 1)
            {
                if (CampaignManager.Instance.CurrentLevel == 1)
                {
                    //Tutorial
                    SelectHero("OliverRifle");
                    StartGame();
                }
                else if (CampaignManager.Instance.CurrentLevel == 2)
                {
                    //First level
                    SelectHero("OliverRifle");
                    NextButtonPressed();
                }
            }
            else if (CampaignManager.Instance.CurrentCampaign == 2)
            {
                if (CampaignManager.Instance.CurrentLevel == 1)
                {
                    //First level of campaign 2
                    SelectHero("GrahamAttack");
                    // The tower is granted after GetAvailableHeros has already run, so the tiles
                    // do not show it; NextButtonPressed destroys this menu straight away.
                    DataManager.Instance.AddTower(TowerName.GrahamAttack);
                    NextButtonPressed();
                }
            }
            else if (CampaignManager.Instance.CurrentCampaign == 3)
            {
                if (CampaignManager.Instance.CurrentLevel == 1)
                {
                    //First level of campaign 3
                    SelectHero("RiggsMiniGun");
                    DataManager.Instance.AddTower(TowerName.RiggsMiniGun);
                    NextButtonPressed();
                }
            }
        }
    }

    /// <summary>
    /// Awake runs before Start. In multiplayer the menu button takes the map button's local
    /// position and the map button is moved offscreen.
    /// </summary>
    void Awake()
    {
        //swap Menu and Map buttons positions
        if (FortressGameManager.Instance.CurrentGameType == SkyVuEngine.Core.Enums.GameType.Multiplayer && _menuButton != null)
        {            
            _menuButton.localPosition = _mapButton.transform.localPosition;
            _mapButton.transform.localPosition = new Vector3(-500, -500, -500);

        }
    }

    /// <summary>
    /// Restores the position cached in Start. "Shown" and "hidden" here mean on-screen or offscreen
    /// position, not active state.
    /// </summary>
    public void ShowUpgradeButton()
    {
        _upgradeButton.transform.localPosition = _upgradeButtonPosition;
    }

    private void HideUpgradeButton()
    {
        _upgradeButton.transform.localPosition = new Vector3(-500, -500, -500);
    }

    /// <summary>
    /// Outside multiplayer, this creates the in-game HUD under this menu's parent with an empty
    /// Towers array, then removes the menu. In multiplayer it only removes the menu.
    /// </summary>
    private void StartGame()
    {
		if (FortressGameManager.Instance.CurrentGameType != SkyVuEngine.Core.Enums.GameType.Multiplayer)
		{
        	GameObject[] Towers = {};
        	GameOptions.Instance.ResetTimeScale(true);
        	GameObject boh = Instantiate (Resources.Load ("InGameHUD")) as GameObject;
        	boh.transform.parent = this.transform.parent;
        	boh.transform.localPosition = Vector3.zero;
        	boh.GetComponent<GameHUDMenuController>().Towers = Towers;
        	// Unity's Destroy takes effect at the end of the frame, so the unload call on the next
        	// line still runs.
        	Destroy (this.gameObject);		
        	LoadingManager.Instance.UnloadAllStartGame();
		}
		else
		{
			Destroy(this.gameObject);	
		}
    }

    /// <summary>
    /// Without this, the InteractionController singleton would keep calling handlers on a destroyed
    /// menu.
    /// </summary>
    void OnDestroy()
    {
        InteractionController.Instance.ScreenTouchBeganEvent -= TouchBeganEvent;
        InteractionController.Instance.ScreenTouchMovedEvent -= TouchMovedEvent;
        InteractionController.Instance.ScreenTouchEndedEvent -= TouchEndedEvent;
    }

    /// <summary>
    /// A name containing "hm_" is treated as an upgrade-menu action. The first three characters are
    /// dropped, so "hm_Buy" is forwarded as "Buy". Contains matches "hm_" anywhere, but Substring
    /// always cuts from index 3. Other presses are ignored here.
    /// </summary>
    public override void ButtonPressed(GUIButton button)
    {
        if (button.name.Contains("hm_"))
        {
            string action = button.name.Substring(3,button.name.Length - 3);
            _heroUpgradeMenuController.ButtonPressed(action);
            return;
        }
    }
    
    /// <summary>
    /// Logs an analytics event for every non-upgrade button, then dispatches on the first matching
    /// substring. Because Contains is used, the order of the branches decides which action a name
    /// that matches several substrings triggers.
    /// </summary>
    public override void ButtonUnpressed (GUIButton button)
    {
        if (!button.name.Contains("hm_"))
        {
            Dictionary<string, string> flurryParameters = new Dictionary<string, string>();
            flurryParameters.Add("menu name", "PreGame Hero Menu");
            flurryParameters.Add("button name", button.name);
            FlurryLoggingManager.Instance.LogEvent("ButtonPress", flurryParameters, false);
        }
        
        if (button.name.Contains("hm_"))
        {
            string action = button.name.Substring(3, button.name.Length - 3);
            _heroUpgradeMenuController.ButtonUnpressed(action);
            return;
        }
        else if (button.name.Contains("StashBox"))
        {
            ShowIAP();
        }
        else if (button.name.Contains("HeroButton"))
        {
            SelectHero(button);
        }
        else if (button.name.Contains("NextButton"))
        {
            NextButtonPressed();
        }
        else if (button.name.Contains("MenuButton"))
        {
            // Clears game type and mode before returning to the intro scene. Loading the scene
            // destroys this object, and OnDestroy then unsubscribes the touch handlers.
            FortressGameManager.Instance.CurrentGameType = SkyVuEngine.Core.Enums.GameType.None;
            FortressGameManager.Instance.CurrentGameMode = SkyVuEngine.Core.Enums.GameMode.None;
            Application.LoadLevel("IntroScene");
        }   
        else if (button.name.Contains("MapButton"))
        {
            if (FortressGameManager.Instance.CurrentGameType == SkyVuEngine.Core.Enums.GameType.Multiplayer)
            {
                // In multiplayer the map button is moved offscreen by Awake. This branch notifies
                // the multiplayer tower object and closes the menu instead of changing scene.
                SetMultiplayerTowers();
                //Unload this menu
                Destroy(this.gameObject);
            }
            else 
            {
                // The coroutine is started by name, so the string must match the ReturnToMap
                // method exactly.
                StartCoroutine("ReturnToMap");
            }
        }
        else if (button.name.Contains("UpgradeButton"))
        {
            ShowUpgradeMenu();
        }
        else if (button.name.Contains("UpgradeBack"))
        {
            ShowHeros();
        }
        else if (button.name.Contains("XButton"))
        {
            // In shop mode this screen was opened from a shop, so closing it rebuilds the tower
            // menu turned into its shop form first. Outside shop mode it just closes.
            if (_isShopMenu)
            {
                GameObject temp = Instantiate(Resources.Load("PreGameTowerMenu")) as GameObject;
                temp.transform.parent = this.transform.parent;
                temp.transform.position = this.transform.position;
                temp.GetComponent<PreGameMenuController>().TransmogrifyIntoShopMenu();
            }
            Destroy(this.gameObject);
        }
    }
    
    /// <summary>
    /// Order matters here. HideAllTowers also calls HideUpgradeMenu, which puts the upgrade button
    /// back, so HideUpgradeButton must come after it. Only then is the panel positioned and shown.
    /// </summary>
    private void ShowUpgradeMenu()
    {
        HideAllTowers();
        HideUpgradeButton();
        _scrollingDisabled = true;
        _viewportCamera.enabled = false;
        // Make Upgrade Menu Position
        _heroUpgradeMenuTransform.localPosition = _heroUpgradeMenuPosition;
        _heroUpgradeMenuController.Show();
    }
    
    /// <summary>
    /// Also restores the upgrade button, which is why callers that want it hidden hide it
    /// afterwards.
    /// </summary>
    private void HideUpgradeMenu()
    {
        _heroUpgradeMenuTransform.localPosition = new Vector3(-500, -500, -500);
        ShowUpgradeButton();
    }
    
    /// <summary>
    /// Shows the loading screen and waits one frame so it is drawn before the state resets and the
    /// blocking scene load.
    /// </summary>
    private IEnumerator ReturnToMap()
    {
        LoadingMenuController.Instance.Enable();
        yield return new WaitForEndOfFrame();
        FortressGameManager.Instance.CurrentGameType = SkyVuEngine.Core.Enums.GameType.None;
        FortressGameManager.Instance.CurrentGameMode = SkyVuEngine.Core.Enums.GameMode.None;
        GameOptions.Instance.ResetTimeScale(true);
        TutorialManager.ResetTutorial();
        TutorialManager.DestroyInstance();
        CampaignManager.UnloadCurrentLevel ();
        Application.LoadLevel("MapScene");
    }
    
    /// <summary>
    /// Keeps each tile's x and y but sets local z to -20. ShowCurrentTowers later overwrites all
    /// three. Every tile is touched, so _heroTowers must not be null here.
    /// </summary>
    private void HideAllTowers()
    {
        HideUpgradeMenu();
        foreach (GameObject tower in _heroTowers)
        {
            Vector3 pos = tower.transform.localPosition;
            pos.z = -20f;
            tower.transform.localPosition = pos;
        }
    }
    
    /// <summary>
    /// Returns from the upgrade panel: scrolling and the viewport camera come back, the title
    /// resets, and the tiles are laid out again. Any scroll offset is discarded by the new layout.
    /// </summary>
    private void ShowHeros()
    {
        HideAllTowers();
        _scrollingDisabled = false;
        _viewportCamera.enabled = true;
        _titleText.text = _heroesText;
        _currentTowers = _heroTowers;
        ShowCurrentTowers();
    }
    
    /// <summary>
    /// Two columns, 330 apart, with rows 140 apart going down. For example, i=0 goes to (108,10),
    /// i=1 to (438,10), i=2 to (108,-130) and i=5 to (438,-270).
    /// </summary>
    private void ShowCurrentTowers()
    {
        if (_currentTowers == null) return;
        
        for (int i = 0; i < _currentTowers.Length; i++)
        {
            Vector3 nextPosition = new Vector3();
            nextPosition.x = (i % 2) * 330 + 108;
            nextPosition.y = (i / 2) * -140 + 10;
            nextPosition.z = -0.2f;
            _currentTowers[i].transform.localPosition = nextPosition;
        }
        
        // The bounds use integer division. With 5 tiles the bottom is ((4/2)-1)*-140-10 = -150.
        // The current position starts at -150, so the tiles can move up by at most 160 and never
        // below their laid-out spot. With 3 or 4 tiles the range is 20. With 1 or 2 tiles the
        // bottom is 130, above the top, and the two clamps in TouchMovedEvent cancel out to no
        // movement.
        if (_currentTowers == _heroTowers)
        {
            _scrollBoundsTop = 10f;
            _scrollBoundsBottom = ((_currentTowers.Length - 1) / 2 - 1) * -140 - 10;
            _currentScrollPosition = _scrollBoundsBottom;
        }
    }

    /// <summary>
    /// First every tile with a HeroSpriteController is reset to missing with both weapons off.
    /// Ownership then turns heroes found and weapons on one by one. Astoria has no case in the
    /// switch, so nothing here marks that tile found.
    /// </summary>
    private void GetAvailableHeros()
    {
        HeroSpriteController ocsc = null, gcsc = null, rcsc= null, tcsc= null;
        
        _heroTowers = _heroTowersPrefab;

        foreach (GameObject hero in _heroTowers)
        {
            HeroSpriteController cur = hero.GetComponent<HeroSpriteController>();
            
            // Tiles without a HeroSpriteController are skipped and keep their current state.
            if (cur == null) continue;
            cur.MakeHeroMissing();
            cur.DisableWeaponA();
            cur.DisableWeaponB();
            
            switch (cur.HeroName)
            {
                case "Oliver":
                {
                    ocsc = cur;
                    break;
                }
                case "Graham":
                {
                    gcsc = cur;
                    break;
                }
                case "Riggs":
                {
                    rcsc = cur;
                    break;
                }
                case "Tillman":
                {
                    tcsc = cur;
                    break;
                }
                default:
                {
                    break;
                }
            }
        }
        
        // The debug flag grants every listed tower before the ownership checks, so those heroes
        // show as unlocked.
        if (FortressGameManager.Instance.UnlockHeroesDebug)
        {
            DataManager.Instance.AddTower(TowerName.OliverKatana);
            DataManager.Instance.AddTower(TowerName.RiggsLaser);
            DataManager.Instance.AddTower(TowerName.RiggsMiniGun);
            DataManager.Instance.AddTower(TowerName.GrahamAttack);
            DataManager.Instance.AddTower(TowerName.GrahamGenerator);
        }
        
        // The rifle is granted if missing, so Oliver is always available. This needs an Oliver
        // tile among _heroTowers, because ocsc is used below without a null check.
        if (!DataManager.Instance.OwnsTower(TowerName.OliverRifle))
        {
            DataManager.Instance.AddTower(TowerName.OliverRifle);
        }
        
        // Should always ne there
        ocsc.MakeHeroFound();
        ocsc.EnableWeaponA();

        // Check to see what Weapon they have
        if (DataManager.Instance.OwnsTower(TowerName.OliverKatana))
        {
            ocsc.MakeHeroFound();
            ocsc.EnableWeaponB();
        }
        
        if (DataManager.Instance.OwnsTower(TowerName.GrahamAttack))
        {
            gcsc.MakeHeroFound();
            gcsc.EnableWeaponA();
        }
        
        if (DataManager.Instance.OwnsTower(TowerName.GrahamGenerator))
        {
            gcsc.MakeHeroFound();
            gcsc.EnableWeaponB();
        }
        
        if (DataManager.Instance.OwnsTower(TowerName.RiggsMiniGun))
        {
            rcsc.MakeHeroFound();
            rcsc.EnableWeaponA();
        }
        
        if (DataManager.Instance.OwnsTower(TowerName.RiggsLaser))
        {
            rcsc.MakeHeroFound();
            rcsc.EnableWeaponB();
        }
        
        if (DataManager.Instance.OwnsTower(TowerName.TillmanMortar))
        {
            tcsc.MakeHeroFound();
            tcsc.EnableWeaponA();
            // Owning the mortar clears IsForSale, which SelectHero and the Tillman tile branch use
            // to block play and open the upgrade panel. Owning only Phatman leaves IsForSale as it
            // was.
            tcsc.IsForSale = false;
        }
        
        if (DataManager.Instance.OwnsTower(TowerName.TillmanPhatman))
        {
            tcsc.MakeHeroFound();
            tcsc.EnableWeaponB();
        }
    }
   
    /// <summary>
    /// The name is matched case-insensitively. An unmatched name still enables the play button
    /// outside shop mode but changes nothing else. Each case sets the preview sprites outside shop
    /// mode, then stores the hero enum and type on FortressGameManager and the weapon on the hero
    /// sprite, and tells the upgrade menu the weapon changed.
    /// </summary>
    public void SelectHero(string name)
    {
        if (!_isShopMenu)
        {
            _playButton.enable();
        }
        
        name = name.ToLower();
        switch (name)
        {
            case "oliverrifle":
            {
                if (!_isShopMenu)
                {
                    _heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_oliver");
                    _weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_rifle");
                    _weaponConfirmSprite.renderer.enabled = true;
                }
                FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.OliverRifle;
                _oliverHeroSprite.CurrentWeapon = TowerName.OliverRifle;
                _heroUpgradeMenuController.WeaponChanged();
                FortressGameManager.Instance.SelectedHeroType = HeroType.Oliver;
                break;
            }
            case "oliverkatana":
            {
                if (!_isShopMenu)
                {
                    _heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_oliver");
                    _weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_katana");
                    _weaponConfirmSprite.renderer.enabled = true;
                }
                FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.OliverKatana;
                _oliverHeroSprite.CurrentWeapon = TowerName.OliverKatana;
                _heroUpgradeMenuController.WeaponChanged();
                FortressGameManager.Instance.SelectedHeroType = HeroType.Oliver;
                break;
            }
            // The string "grahamgenerate" maps to TowerName.GrahamGenerator and
            // HeroEnum.GrahamGenerate.
            case "grahamgenerate":
            {
                if (!_isShopMenu)
                {
                    _heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_graham");
                    _weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_grahamgen");
                    _weaponConfirmSprite.renderer.enabled = true;
                }
                FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.GrahamGenerate;
                _grahamHeroSprite.CurrentWeapon = TowerName.GrahamGenerator;
                _heroUpgradeMenuController.WeaponChanged();
                FortressGameManager.Instance.SelectedHeroType = HeroType.Graham;
                break;
            }
            case "grahamattack":
            {
                if (!_isShopMenu)
                {
                    _heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_graham");
                    _weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_grahamattack");
                    _weaponConfirmSprite.renderer.enabled = true;
                }
                    FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.GrahamAttack;
                    _grahamHeroSprite.CurrentWeapon = TowerName.GrahamAttack;
                    _heroUpgradeMenuController.WeaponChanged();
                    FortressGameManager.Instance.SelectedHeroType = HeroType.Graham;
                break;
            }
            case "astoriarifle":
            {
                if (!_isShopMenu)
                {
                    _heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_astoria");
                    _weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_viper");
                    _weaponConfirmSprite.renderer.enabled = true;
                }
                FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.AstoriaRifle;
                _astoriaHeroSprite.CurrentWeapon = TowerName.AstoriaRifle;
                _heroUpgradeMenuController.WeaponChanged();
                FortressGameManager.Instance.SelectedHeroType = HeroType.Astoria;
                break;
            }
            case "astoriatrap":
            {
                if (!_isShopMenu)
                {
                    _heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_astoria");
                    _weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_icetrap");
                    _weaponConfirmSprite.renderer.enabled = true;
                }
                FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.AstoriaTrap;
                _astoriaHeroSprite.CurrentWeapon = TowerName.AstoriaTrap;
                _heroUpgradeMenuController.WeaponChanged();
                FortressGameManager.Instance.SelectedHeroType = HeroType.Astoria;
                break;
            }
            case "riggsminigun":
            {
                if (!_isShopMenu)
                {
                    _heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_riggs");
                    _weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_minigun");
                    _weaponConfirmSprite.renderer.enabled = true;
                }
                FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.RiggsMiniGun;
                _riggsHeroSprite.CurrentWeapon = TowerName.RiggsMiniGun;
                _heroUpgradeMenuController.WeaponChanged();
                FortressGameManager.Instance.SelectedHeroType = HeroType.Riggs;
                break;
            }
            case "riggslaser":
            {
                if (!_isShopMenu)
                {
                    _heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_riggs");
                    _weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_laser");
                    _weaponConfirmSprite.renderer.enabled = true;
                }
                FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.RiggsLaser;
                _riggsHeroSprite.CurrentWeapon = TowerName.RiggsLaser;
                _heroUpgradeMenuController.WeaponChanged();
                FortressGameManager.Instance.SelectedHeroType = HeroType.Riggs;
                break;
            }
            case "tillmanmortar":
            {
                // This runs after the enable at the top of the method, so an unbought mortar
                // leaves the play button disabled.
                if (_tillmanHeroSprite.IsForSale && !_isShopMenu)
                {
                    _playButton.disable();
                }
                if (!_isShopMenu)
                {
                    _heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_tillman");
                    _weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_bearzooka");
                    _weaponConfirmSprite.renderer.enabled = true;
                }
                FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.TillmanMortar;
                _tillmanHeroSprite.CurrentWeapon = TowerName.TillmanMortar;
                _heroUpgradeMenuController.WeaponChanged();
                FortressGameManager.Instance.SelectedHeroType = HeroType.Tillman;
                break;
            }
            case "tillmanphatman":
            {
                if (!_isShopMenu)
                {
                    _heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_tillman");
                    _weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_phatman");
                    _weaponConfirmSprite.renderer.enabled = true;
                }
                FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.TillmanPhatMan;
                _tillmanHeroSprite.CurrentWeapon = TowerName.TillmanPhatman;
                _heroUpgradeMenuController.WeaponChanged();
                FortressGameManager.Instance.SelectedHeroType = HeroType.Tillman;
                break;
            }
        }
    }
    
    /// <summary>
    /// The scroll area moves horizontally with the camera but not vertically. The comparisons are
    /// strict, so touches exactly on an edge do not count. The start is kept in screen space for
    /// the threshold test.
    /// </summary>
    private void TouchBeganEvent(InteractionController.ICTouch touch)
    {
        if (!_scrollingDisabled)
        {
            Vector3 touchWorldPoint = _camera.ScreenToWorldPoint(touch.position);
            
            Rect scrollArea = _scrollArea;
            scrollArea.x += _camera.transform.position.x;
            if (touchWorldPoint.x > scrollArea.xMin && touchWorldPoint.x < scrollArea.xMax)
            {
                if (touchWorldPoint.y > scrollArea.yMin && touchWorldPoint.y < scrollArea.yMax)
                {
                    _canStartScrolling = true;
                    _scrollStartPosition = touch.position;
                }
            }
        }
    }
    
    private void TouchMovedEvent(InteractionController.ICTouch touch)
    {
        if (!_scrollingDisabled)
        {
            // Do Scrolling if available
            if (_canStartScrolling && !_isScrolling)
            {
                // Once the threshold is passed, buttons held by the GUIController are released, so
                // a drag that began on a tile does not also press it.
                if (Vector2.Distance(_scrollStartPosition, touch.position)> _scrollStartThreshold)
                {
                    _isScrolling = true;
                    gameObject.GetComponent<GUIController>().ReleaseButtons();
                }
            }
            
            if (_isScrolling)
            {
                // Clamp example: with the current position at -150, the top at 10 and traveledY at
                // 200, the first check cuts traveledY to 160 and the position ends at 10.
                float traveledY = touch.deltaPosition.y * _scrollSpeedMultiplier;
                
                if (_currentScrollPosition + traveledY > _scrollBoundsTop)
                {
                    traveledY = _scrollBoundsTop - _currentScrollPosition;
                }
                
                if (_currentScrollPosition + traveledY < _scrollBoundsBottom)
                {
                    traveledY = _scrollBoundsBottom - _currentScrollPosition;
                }
                
                _currentScrollPosition += traveledY;
                
                // Every tile moves by the same clamped amount, so the grid keeps its spacing.
                foreach (GameObject tower in _currentTowers)
                {
                    Vector3 ipos = tower.transform.localPosition;
                    ipos.y += traveledY;
                    tower.transform.localPosition = ipos;
                }
            }
        }
    }
    
    private void TouchEndedEvent(InteractionController.ICTouch touch)
    {
        if (!_scrollingDisabled)
        {
            // Both flags reset only while scrolling is enabled. A touch that ends while the
            // upgrade panel is open leaves them set until a later touch ends.
            _isScrolling = false;
            _canStartScrolling = false;
        }
    }
    
    /// <summary>
    /// The button must be a direct child of a hero tile that carries a HeroSpriteController. The
    /// weapon cover goes to that hero's WeaponA, the default weapon, and the hero cover goes to the
    /// tile.
    /// </summary>
    void HighlightHero(GUIButton heroButton)
    {
        HeroSpriteController cscontroller = heroButton.transform.parent.gameObject.GetComponent<HeroSpriteController>();
        _heroWeaponSelectCover.transform.parent = cscontroller.WeaponA.transform;
        _heroWeaponSelectCover.transform.localPosition = new Vector3(0f, 0f, -0.05f);
        
        _heroSelectCover.transform.parent = cscontroller.transform;
        _heroSelectCover.transform.localPosition = new Vector3(0f, 0f, -0.05f);
    }
    
    /// <summary>
    /// Moves only the hero cover. The weapon cover stays on whichever weapon was highlighted
    /// before.
    /// </summary>
    void HighlightHeroSprite(HeroSpriteController heroSprite)
    {
        _heroSelectCover.transform.parent = heroSprite.transform;
        _heroSelectCover.transform.localPosition = new Vector3(0f, 0f, -0.05f);
    }
    
    /// <summary>
    /// The button's parent is taken to be the hero tile, so the hero cover follows the weapon's
    /// owner.
    /// </summary>
    public void HighlightHeroWeapon(GUIButton weaponButton)
    {
        _heroWeaponSelectCover.transform.parent = weaponButton.transform;
        _heroWeaponSelectCover.transform.localPosition = new Vector3(0f, 0f, -0.05f);
        
        _heroSelectCover.transform.parent = weaponButton.transform.parent;
        _heroSelectCover.transform.localPosition = new Vector3(0f, 0f, -0.05f);
    }

    /// <summary>
    /// Maps the stored enum to weapon A or B of the matching hero, then points the upgrade menu at
    /// that hero. WeaponChanged runs after the switch even when no case matches.
    /// </summary>
    void HighlightHeroWeapon(FortressGameManager.HeroEnum hero)
    {
        switch (hero)
        {
            case FortressGameManager.HeroEnum.OliverRifle:
            {
                HighlightHeroWeapon(_oliverHeroSprite.WeaponA.GetComponent<GUIButton>());
                _heroUpgradeMenuController.SetHero(_oliverHeroSprite);
                break;
            }
            case FortressGameManager.HeroEnum.OliverKatana:
            {
                HighlightHeroWeapon(_oliverHeroSprite.WeaponB.GetComponent<GUIButton>());
                _heroUpgradeMenuController.SetHero(_oliverHeroSprite);
                break;
            }
            case FortressGameManager.HeroEnum.GrahamAttack:
            {
                HighlightHeroWeapon(_grahamHeroSprite.WeaponA.GetComponent<GUIButton>());
                _heroUpgradeMenuController.SetHero(_grahamHeroSprite);
                break;
            }
            case FortressGameManager.HeroEnum.GrahamGenerate:
            {
                HighlightHeroWeapon(_grahamHeroSprite.WeaponB.GetComponent<GUIButton>());
                _heroUpgradeMenuController.SetHero(_grahamHeroSprite);
                break;
            }
            case FortressGameManager.HeroEnum.AstoriaRifle:
            {
                HighlightHeroWeapon(_astoriaHeroSprite.WeaponA.GetComponent<GUIButton>());
                _heroUpgradeMenuController.SetHero(_astoriaHeroSprite);
                break;
            }
            case FortressGameManager.HeroEnum.AstoriaTrap:
            {
                HighlightHeroWeapon(_astoriaHeroSprite.WeaponB.GetComponent<GUIButton>());
                _heroUpgradeMenuController.SetHero(_astoriaHeroSprite);
                break;
            }
            case FortressGameManager.HeroEnum.RiggsMiniGun:
            {
                HighlightHeroWeapon(_riggsHeroSprite.WeaponA.GetComponent<GUIButton>());
                _heroUpgradeMenuController.SetHero(_riggsHeroSprite);
                break;
            }
            case FortressGameManager.HeroEnum.RiggsLaser:
            {
                HighlightHeroWeapon(_riggsHeroSprite.WeaponB.GetComponent<GUIButton>());
                _heroUpgradeMenuController.SetHero(_riggsHeroSprite);
                break;
            }
            case FortressGameManager.HeroEnum.TillmanMortar:
            {
                HighlightHeroWeapon(_tillmanHeroSprite.WeaponA.GetComponent<GUIButton>());
                _heroUpgradeMenuController.SetHero(_tillmanHeroSprite);
                break;
            }
            case FortressGameManager.HeroEnum.TillmanPhatMan:
            {
                HighlightHeroWeapon(_tillmanHeroSprite.WeaponB.GetComponent<GUIButton>());
                _heroUpgradeMenuController.SetHero(_tillmanHeroSprite);
                break;
            }
        }
        
        _heroUpgradeMenuController.WeaponChanged();
    }

    /// <summary>
    /// Weapon buttons select their weapon directly. A hero tile button selects the hero's weapon A
    /// only if neither of that hero's weapons is already selected; otherwise it just moves the hero
    /// cover. Graham, Astoria and Riggs are ignored while their tile is missing, but Oliver and
    /// Tillman are not checked.
    /// </summary>
    void SelectHero(GUIButton button)
    {   
        // PICKING A HERO
        if (button.name.Contains("OliverRifle"))
        {            
            SelectHero("OliverRifle");
            _heroUpgradeMenuController.SetHero(_oliverHeroSprite);
            HighlightHeroWeapon(button);
        }
        else if (button.name.Contains("OliverKatana"))
        {
            SelectHero("OliverKatana");
            _heroUpgradeMenuController.SetHero(_oliverHeroSprite);
            HighlightHeroWeapon(button);
        }
        else if (button.name.Contains("OliverHero"))
        {
            if (FortressGameManager.Instance.SelectedHero != FortressGameManager.HeroEnum.OliverKatana &&
                FortressGameManager.Instance.SelectedHero != FortressGameManager.HeroEnum.OliverRifle)
            {
                _heroUpgradeMenuController.SetHero(_oliverHeroSprite);
                SelectHero("OliverRifle");
                HighlightHero(button);
            }
            else
            {
                HighlightHeroSprite(_oliverHeroSprite);
            }
        }
        else if (button.name.Contains("GrahamGenerat") && !_grahamHeroSprite.IsMissing)
        {
            _heroUpgradeMenuController.SetHero(_grahamHeroSprite);
            SelectHero("GrahamGenerate");
            HighlightHeroWeapon(button);
        }
        else if (button.name.Contains("GrahamAttack") && !_grahamHeroSprite.IsMissing)
        {
            _heroUpgradeMenuController.SetHero(_grahamHeroSprite);
            SelectHero("GrahamAttack");
            HighlightHeroWeapon(button);
        }
        else if (button.name.Contains("GrahamHero") && !_grahamHeroSprite.IsMissing)
        {
            _heroUpgradeMenuController.SetHero(_grahamHeroSprite);
            if (FortressGameManager.Instance.SelectedHero != FortressGameManager.HeroEnum.GrahamGenerate &&
                FortressGameManager.Instance.SelectedHero != FortressGameManager.HeroEnum.GrahamAttack)
            {
                SelectHero("GrahamAttack");
                HighlightHero(button);
            }
            else
            {
                HighlightHeroSprite(_grahamHeroSprite);
            }
        }
        else if (button.name.Contains("AstoriaRifle") && !_astoriaHeroSprite.IsMissing)
        {
            _heroUpgradeMenuController.SetHero(_astoriaHeroSprite);
            SelectHero("AstoriaRifle");
            HighlightHeroWeapon(button);
        }
        else if (button.name.Contains("AstoriaTrap") && !_astoriaHeroSprite.IsMissing)
        {
            _heroUpgradeMenuController.SetHero(_astoriaHeroSprite);
            SelectHero("AstoriaTrap");
            HighlightHeroWeapon(button);
        }
        else if (button.name.Contains("AstoriaHero") && !_astoriaHeroSprite.IsMissing)
        {
            _heroUpgradeMenuController.SetHero(_astoriaHeroSprite);
            if (FortressGameManager.Instance.SelectedHero != FortressGameManager.HeroEnum.AstoriaRifle &&
                FortressGameManager.Instance.SelectedHero != FortressGameManager.HeroEnum.AstoriaTrap)
            {
                SelectHero("AstoriaRifle");
                HighlightHero(button);
            }
            else 
            {
                HighlightHeroSprite(_astoriaHeroSprite);
            }
        }
        else if (button.name.Contains("RiggsMiniGun") && !_riggsHeroSprite.IsMissing)
        {
            _heroUpgradeMenuController.SetHero(_riggsHeroSprite);
            SelectHero("RiggsMiniGun");
            HighlightHeroWeapon(button);
        }
        else if (button.name.Contains("RiggsLaser") && !_riggsHeroSprite.IsMissing)
        {
            _heroUpgradeMenuController.SetHero(_riggsHeroSprite);
            SelectHero("RiggsLaser");
            HighlightHeroWeapon(button);
        }
        else if (button.name.Contains("RiggsHero") && !_riggsHeroSprite.IsMissing)
        {
            _heroUpgradeMenuController.SetHero(_riggsHeroSprite);
            if (FortressGameManager.Instance.SelectedHero != FortressGameManager.HeroEnum.RiggsLaser &&
                FortressGameManager.Instance.SelectedHero != FortressGameManager.HeroEnum.RiggsMiniGun)
            {
                SelectHero("RiggsMiniGun");
                HighlightHero(button);
            }
            else
            {
                HighlightHeroSprite(_riggsHeroSprite);
            }
        }
        else if (button.name.Contains("TillmanMortar"))
        {
            _heroUpgradeMenuController.SetHero(_tillmanHeroSprite);
            SelectHero("TillmanMortar");
            HighlightHeroWeapon(button);
        }
        else if (button.name.Contains("TillmanPhatMan"))
        {
            _heroUpgradeMenuController.SetHero(_tillmanHeroSprite);
            SelectHero("TillmanPhatman");
            HighlightHeroWeapon(button);
        }
        else if (button.name.Contains("TillmanHero"))
        {
            _heroUpgradeMenuController.SetHero(_tillmanHeroSprite);
            {
                HighlightHeroSprite(_tillmanHeroSprite);
                // An unbought Tillman opens the upgrade panel, where he can presumably be bought,
                // and selects the mortar, which keeps play disabled.
                if (_tillmanHeroSprite.IsForSale)
                {
                    HideUpgradeButton();
                    ShowUpgradeMenu();
                    SelectHero("TillmanMortar");
                }
                else if (FortressGameManager.Instance.SelectedHero != FortressGameManager.HeroEnum.TillmanPhatMan)
                {
                    SelectHero("TillmanMortar");
                    HighlightHeroWeapon(_tillmanHeroSprite.WeaponA.GetComponent<GUIButton>());
                }
                else
                {
                    SelectHero("TillmanPhatman");
                }
            }
        }
        
        // Show hero menu if unit is already selected
        if (_lastButtonName == button.name)
        {
            HideUpgradeButton();
            ShowUpgradeMenu();
        }
        
        _lastButtonName = button.name;
    }
    
    private void BuyTillman()
    {
        Tower tillmanMortar = TowerInfo.Instance.GetTower (TowerName.TillmanMortar);
        if (tillmanMortar != null && !DataManager.Instance.OwnsTower (TowerName.TillmanMortar)) 
        {
            if (PlayerController.Instance.Spend (tillmanMortar.TowerFreemiumPrice, tillmanMortar.TowerPremiumPrice, true)) 
            {
                return;
            }
            
            // After a purchase the tile is unlocked in place and the mortar is selected through
            // the same path as a weapon button tap.
            _tillmanHeroSprite.IsForSale = false;
            _tillmanHeroSprite.MakeHeroFound();
            _tillmanHeroSprite.EnableWeaponA();
            DataManager.Instance.AddTower (TowerName.TillmanMortar);
            SelectHero (_tillmanHeroSprite.WeaponA.GetComponent<GUIButton>());
        }
    }
    
    /// <summary>
    /// The tower menu is parented to the scene object named "Anchor" at local z -3. It receives
    /// this screen's hero box and weapon sprite ids so it can show the same choice before this menu
    /// is destroyed.
    /// </summary>
    private void NextButtonPressed()
    {
        
        GameObject towerMenu = Instantiate(Resources.Load ("PreGameTowerMenu")) as GameObject;
        towerMenu.transform.parent = GameObject.Find("Anchor").transform;
        towerMenu.transform.localPosition = new Vector3 (0,0,-3);
        PreGameMenuController pmc = towerMenu.GetComponent<PreGameMenuController>();
        pmc.SetHeroSpriteId(_heroBox.spriteId);
        pmc.SetWeaponSpriteId(_weaponConfirmSprite.spriteId);
        Destroy (this.gameObject);
    }
    
    private void SetMultiplayerTowers()
    {
        _multiplayerTowers = GameObject.Find("MultiplayerTowers");
        if (_multiplayerTowers != null)
        {
            // SendMessageUpwards calls SetHero on every component of that object and of each of
            // its ancestors.
            _multiplayerTowers.SendMessageUpwards("SetHero");
        }
    }
    
    /// <summary>
    /// The currency menu is a child of this menu at local z -6. The viewport camera stays off until
    /// the menu reports that it closed.
    /// </summary>
    private void ShowIAP()
    {
        GameObject iapMenu = Instantiate(Resources.Load ("GetCurrencyMenu")) as GameObject;
        iapMenu.transform.parent = this.transform;
        iapMenu.transform.localPosition = new Vector3 (0, 0, -6);
        
        GetCurrencyMenuController gcmc = iapMenu.GetComponent<GetCurrencyMenuController>();
        // Removing before adding keeps the handler from being attached twice to the same
        // controller.
        gcmc.GetCurrencyMenuClosedEvent -= GetCurrencyMenuWasClosed;
        gcmc.GetCurrencyMenuClosedEvent += GetCurrencyMenuWasClosed;
        _viewportCamera.enabled = false;
    }
    
    private void GetCurrencyMenuWasClosed(GetCurrencyMenuController menuController)
    {
        _viewportCamera.enabled = true;
        // Detaches from this controller so a later currency menu is tracked on its own.
        menuController.GetCurrencyMenuClosedEvent -= GetCurrencyMenuWasClosed;
    }
    
    /// <summary>
    /// Switches the screen into its shop form. The flag is set first so SelectHero stops touching
    /// the hero box, confirm sprite and play button that are destroyed here. An X button is added
    /// whose release returns to the shop menu.
    /// </summary>
    public void TransmogrifyIntoShopMenu()
    {
        _isShopMenu = true;
        
        // Destroy Buggers
        Destroy(_heroBox.transform.parent.gameObject);
        Destroy(_playButton.gameObject);
        Destroy(_mapButton.gameObject);
        Destroy(_topPlank);
        
        // Instantiate names the copy "XButton(Clone)", which the Contains check in ButtonUnpressed
        // still matches.
        GameObject xbtoot = Instantiate(Resources.Load ("XButton")) as GameObject;
        xbtoot.transform.parent = this.transform;
        xbtoot.transform.localPosition = new Vector3 (80, -10, -0.8f);
    }
}
