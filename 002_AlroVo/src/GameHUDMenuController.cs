/*
 * Runs the button bar of the in-game HUD: lays out the tower buttons, tracks each tower's build
 * cooldown and the grenade count, and turns button presses into tower selection, enemy spawning,
 * grenade use, speed changes and pausing. Start builds the helpers and starts StartWhenReady,
 * which waits for resources and, in multiplayer, for the other players. It also fills the cooldown
 * tables, and every later lookup by tower name depends on them. Selecting a tower stores
 * _towerPrefab and _pressedButton and hooks touch handlers onto the InteractionController events.
 * BuildTowerAt, DestroyDragTowerAt or ClearBuilding later unhook them and clear that shared state.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using SkyVuEngine.Core.Enums;
using SkyVuEngine.Core.Console;

//Controls the buttons at the bottom of the screen
public class GameHUDMenuController : IButtonListener
{
	#region Editor Variables
	/// <summary>
	/// May be left empty in the inspector; Start then takes the InteractionController from the main
	/// camera before subscribing to its events.
	/// </summary>
	[SerializeField] private InteractionController _interactionController;
	[SerializeField] private GUIToggleButton _deconstructButton;
	[SerializeField] private AudioClip _cantSelectSound;
	/// <summary>
	/// These three are sound names handed to AudioController.LoadSound in LoadResources and later
	/// played by name; _cantSelectSound is a clip played directly.
	/// </summary>
	[SerializeField] private string _towerCreateSound;
	[SerializeField] private string _towerSelectSound;
	[SerializeField] private string _towerRecycleSound;
    /// <summary>
    /// The number of dot renderers is the most grenades this HUD can show or hold: Start clamps the
    /// saved count to it.
    /// </summary>
    [SerializeField] private List<Renderer> _grenadeDotRenderers;
    [SerializeField] private GameObject _grenadeButton;
	#endregion
	
	#region private variables
	
	/// <summary>
	/// Only the first instance to run Start is stored; later instances leave it unchanged.
	/// </summary>
	private static GameHUDMenuController _instance = null;
	/// <summary>
	/// Both tables are keyed by the GUITowerButton.TowerName string and are filled in
	/// StartWhenReady; indexing them with a name that was not added there throws
	/// KeyNotFoundException.
	/// </summary>
	private Dictionary<string, float> _cooldowns = new Dictionary<string, float>();
	private Dictionary<string, bool> _isInCoolDown = new Dictionary<string, bool>();
    private List<GUITowerButton> _towerGUIButtonControllers = new List<GUITowerButton>();
	private GameObject[] _towerGUIButtons;
    private BaseTowerController[] _components;
	
	private bool _gameStarted = false;
	
	/// <summary>
	/// Tower currently selected from the bar and its loaded prefab; both are null when nothing is
	/// selected.
	/// </summary>
	private GUITowerButton _pressedButton;
	private GameObject _towerPrefab;
	private GameObject _camera;
	
	private TileHighlight _tileHighlight;
	
	private HeroBase _hero;
	
	/// <summary>
	/// True while a multiplayer match waits for players; tower and enemy buttons are ignored during
	/// that time.
	/// </summary>
	private bool _isWaiting;
	private GameObject _dragTower;
	
	//used to keep track of when the player first selects a tower or if they are double-tapping on the screen
	private bool _doubleTapPlacementIsEnabled = false;
	private bool _tileHighlightCanShow;
	private GameObject _selectHighlight;
	/// <summary>
	/// Set on press when the same tower button was already selected; the matching unpress then
	/// deselects instead of selecting, and resets this to false.
	/// </summary>
	private bool _buttonIsAlreadySelected;
	#endregion
	
	private GUISwitchButton _speedButton;
	/// <summary>
	/// Guards Update so DisableButtonsDuringDialogue is started only once per dialogue.
	/// </summary>
	private bool _buttonsDisabled = false;

    /// <summary>
    /// Local grenade count, kept alongside DataManager.ConsumableGrenade; both are decremented
    /// together in UseGrenade.
    /// </summary>
    private int _grenades;
	#region public properties
	
	/// <summary>
	/// True while a tower is selected for placement; after a build it stays true for one more frame
	/// (see WaitAndSetIsBuildingToFalse).
	/// </summary>
	public bool IsBuilding { get; private set; }
	public bool GameStarted { get { return _gameStarted; } } 
	
	public static GameHUDMenuController Instance { get { return _instance; } }
	
	/// <summary>
	/// In multiplayer the getter returns MultiplayerHeroManager.LocalHero and ignores _hero, so the
	/// setter only matters outside multiplayer.
	/// </summary>
	public HeroBase Hero {
		get { 
			if(FortressGameManager.Instance.CurrentGameMode == GameMode.Multiplayer) return MultiplayerHeroManager.LocalHero;
			else return _hero; 
		}
		set { _hero = value; }
	}
	
	/// <summary>
	/// Replacing the array rebuilds the GUITowerButton list from scratch, so each object is
	/// expected to carry a GUITowerButton component.
	/// </summary>
	public GameObject[] Towers 
    { 
        set 
        { 
            _towerGUIButtons = value; 
            _towerGUIButtonControllers.Clear();
            foreach(GameObject go in _towerGUIButtons)
            {
                _towerGUIButtonControllers.Add(go.GetComponent<GUITowerButton>());
            }
        } 
    }
	
	/// <summary>
	/// Single player and player 1 use "EnemyLeft"; only player 2 in multiplayer uses "EnemyRight".
	/// BuildTowerAt turns this name into a raycast layer mask.
	/// </summary>
	private string _enemyLayer { get { return (FortressGameManager.Instance.CurrentGameMode != GameMode.Multiplayer || FortressGameManager.Instance.MyNumber == 1 ? "EnemyLeft" : "EnemyRight"); } }
	//for determining what layers to cast rays against (for destruction/placement)
	
	public bool HasDragTower { get { return _dragTower != null; } }
	
	#endregion
	
	#region private methods
	
	//load the sounds
	private void LoadResources()
	{
		AudioController.Instance.LoadSound(_towerCreateSound);
		AudioController.Instance.LoadSound(_towerSelectSound);
		AudioController.Instance.LoadSound(_towerRecycleSound);
	}
	
	// Use this for initialization
	void Start() 
	{
		// Keeps the first instance as the singleton.
		if (_instance == null)
		{
			_instance = this;
		}
		
		//only single player has grenades at this point
		//show grenade button only after some point in the first campaign
		if(FortressGameManager.Instance.CurrentGameMode != GameMode.Multiplayer) 
		{
			// In campaign 1 the grenade button is hidden for levels 1 and 2; from level 3 on it
			// stays visible, and level 3 also starts the grenade tutorial until DataManager
			// records it as done.
			if(CampaignManager.Instance.CurrentCampaign == 1) 
			{
				if(CampaignManager.Instance.CurrentLevel == 1 || CampaignManager.Instance.CurrentLevel == 2) 
				{
					_grenadeButton.SetActive(false);
				}
				else 
				{
					if(!DataManager.Instance.GrenadeTutorialDone)
					{
						if(CampaignManager.Instance.CurrentLevel == 3)
						{
							TutorialManager.Instance.SetTutorial(Tutorial.Grenade);
							StartCoroutine(TutorialManager.Instance.NextTutorialState());
						}
					}
				}
			}
			
			else if(CampaignManager.Instance.CurrentCampaign == 2)
			{
				// Campaigns 2 and 3 each start their own character tutorial on level 1 only.
				if(CampaignManager.Instance.CurrentLevel == 1)
				{
					TutorialManager.Instance.SetTutorial(Tutorial.Graham);
					StartCoroutine(TutorialManager.Instance.NextTutorialState());
				}
			}
			
			else if(CampaignManager.Instance.CurrentCampaign == 3)
			{
				if(CampaignManager.Instance.CurrentLevel == 1)
				{
					TutorialManager.Instance.SetTutorial(Tutorial.Riggs);
					StartCoroutine(TutorialManager.Instance.NextTutorialState());
				}
			}
		}
		
		LoadResources();
		
		// The main camera is needed here for the fallback InteractionController and later for
		// screen-to-world conversion and raycasts.
		_camera = CameraManager.MainCamera.gameObject;
		
		if (!_interactionController)
		{
			_interactionController = _camera.GetComponent<InteractionController>();
		}
		
		// One TileHighlight instance is created per HUD and reused for every tile hover; OnDestroy
		// destroys it.
		GameObject prefabTileHighlight = 
			ResourceManager.Instance.LoadSingleResource(new AssetInfo("TileHighlight", null, Priority.High)) as GameObject;
		_tileHighlight = ((GameObject)GameObject.Instantiate(prefabTileHighlight)).GetComponent<TileHighlight>();
		_tileHighlight.HideTileHighlight();
		
		// These two subscriptions last for the life of the HUD and are removed in OnDestroy; the
		// placement handlers are added and removed per selection instead.
		_interactionController.CastTileTouchMovedEvent += AttemptTileHighlight;
		_interactionController.ScreenTouchEndedEvent += StopTileHighlight;
		
		_dragTower = null;

        //only add the speed button outside of multiplayer matches
        if(FortressGameManager.Instance.CurrentGameType == GameType.Campaign || FortressGameManager.Instance.CurrentGameMode == GameMode.Campaign)
        {
            // Speed button and progress bar are built only for campaign play that is not a
            // multiplayer AI match, so _speedButton stays null otherwise.
            if (!FortressGameManager.Instance.IsMultiplayerAIMatch)
            {
                BuildSpeedButton();
                BuildProgressBar();
            }
        }
		
		// Example: a saved count of 5 with 3 dot renderers gives 3; a negative saved count gives
		// 0.
		_grenades = Mathf.Clamp(DataManager.Instance.ConsumableGrenade,0,_grenadeDotRenderers.Count);
		SetupGrenades();
		
		StartCoroutine(StartWhenReady());
	}
	
	private void SetupGrenades()
	{
		for(int i=0; i<_grenadeDotRenderers.Count; i++)
		{
			// Example with _grenades = 2 and three dots: i=0 and i=1 are shown (1<=2, 2<=2), i=2
			// is hidden (3<=2 is false). A count of 0 or below hides every dot.
			_grenadeDotRenderers[i].enabled = (i+1<=_grenades)&&_grenades>0;	
		}
	}
	
	/// <summary>
	/// Decrements the local and saved counts together and refreshes the dots; the counts are not
	/// checked here, ButtonPressed checks both before a grenade is used.
	/// </summary>
	public void UseGrenade()
	{
		_grenades--;
		DataManager.Instance.ConsumableGrenade--;
		SetupGrenades();
	}
	
	//wait until the game actually starts
	//happens after the countdown completes for multiplayer
	private IEnumerator StartWhenReady()
	{
		// Polls once per frame until medium-priority resources are done loading.
		while(!ResourceManager.Instance.IsMediumDone)
		{
			yield return null;
		}
		
		if(FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer || FortressGameManager.Instance.IsMultiplayerAIMatch)
        {
            // A null list of multiplayer tower names is replaced by an empty array, giving an
            // empty button bar instead of a null reference.
            if(FortressGameManager.Instance.MultiplayerTowers == null)
            {
                FortressGameManager.Instance.MultiplayerTowers = new string[0];
            }
            GameObject[] tempObjects = new GameObject[FortressGameManager.Instance.MultiplayerTowers.Length];
            for(int i=0; i<FortressGameManager.Instance.MultiplayerTowers.Length; i++)
            {
                tempObjects[i] = Instantiate(Resources.Load(FortressGameManager.Instance.MultiplayerTowers[i])) as GameObject;
            }
            Towers = tempObjects;
        }
		for (int i = 0; i < _towerGUIButtons.Length; i++) 
		{
			GameObject towerButton = _towerGUIButtons [i];
			towerButton.transform.localScale = new Vector3 (0.75f, 0.75f, 1);
			towerButton.transform.parent = transform;
			// Buttons are spaced 95 units apart from x = 195: i=0 sits at 195, i=1 at 290, i=2 at
			// 385.
			towerButton.transform.localPosition = new Vector3 ((195 + 95 * i), 30, 0);
            
            //get a reference to the tutorial buttons
            if(towerButton.GetComponent<GUITowerButton>().TowerName == TowerName.Generator.ToString())
            {
                TutorialManager.Instance.GeneratorButton = towerButton;
            }
            if(towerButton.GetComponent<GUITowerButton>().TowerName == TowerName.AttackTower.ToString())
            {
                TutorialManager.Instance.AttackTower = towerButton;
            }

			string towerName = towerButton.GetComponent<GUITowerButton>().TowerName;
			Tower tower;
			if (TowerInfo.Instance.GetTower (towerName, out tower)) 
			{
				// Dictionary.Add throws on a duplicate key, so each button must have a distinct
				// TowerName; towers unknown to TowerInfo get no entry at all.
				_cooldowns.Add (towerName, tower.BuildCooldown);
				_isInCoolDown.Add (towerName, false);
			}
		}
		
		_pressedButton = null;
		IsBuilding = false;
		
		// Only multiplayer matches wait here; the cooldown tables are already filled before this
		// loop.
		while(FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer && RPCManager.Instance.WaitingForPlayers) 
		{
			_isWaiting = true;
			yield return null;
		}
		_isWaiting = false;
		
		// _gameStarted turns true only after the waits above, and the console command is
		// registered at that point.
		_gameStarted = true;

        //registers the 'reset_cooldowns' command to the console
        ConsoleManager.Instance.RegisterCommand(new Command
        {
            Name = "reset_cooldowns",
            Info = "Resets the cooldowns of all towers.",
            ExecuteCommand = new Command.Execute(this.ResetCooldowns)
        });
		
		//this is so the buttons are not disabled during the tutorial since it interferes with the tutorial button
		if(FortressGameManager.Instance.CurrentGameMode == GameMode.Campaign && GameOptions.Instance.DialogueOn)
		{
			// Started by name so the same routine can also be launched from Update, where
			// _buttonsDisabled prevents a second copy.
			StartCoroutine("DisableButtonsDuringDialogue");
		}
		
		yield return null;
	}
	
	//So the build tower buttons change color as they can be built/not built respectively
	void Update() 
	{
		//disables the buttons if we are in the tutorial mode
		if(FortressGameManager.Instance.CurrentGameMode == GameMode.Campaign)
		{
			// Checked every frame in campaign mode, so any dialogue that starts later also locks
			// the buttons.
			if(DialogManager.Instance.IsRunningDialog && !_buttonsDisabled) 
			{
				StartCoroutine("DisableButtonsDuringDialogue");
			}	
		}
		
		if (LevelManager.Instance != null) 	
		{
            // Recolors every tower icon each frame: white when the current economy covers the
            // tower's cost, gray otherwise.
            foreach (GUITowerButton b in _towerGUIButtonControllers) 
			{
				if (CheckCost (b.GetTower)) 
				{
					SetGUITowerColor (b.gameObject, Color.white);
				} 
				else 
				{
					SetGUITowerColor (b.gameObject, Color.gray);
				}
			}
		}
		//checks to see if OTHER scripts change the speed value in the options
        if (_speedButton != null) 
		{
            // Rebuilds the speed button whenever its object name does not contain the label that
            // matches GameOptions.GameSpeed, so speed changes made elsewhere reach the button.
            if (GameOptions.Instance.GameSpeed == GameSpeed.Normal &&
                _speedButton.name.Contains("X1") == false)
                BuildSpeedButton();
            else if (GameOptions.Instance.GameSpeed == GameSpeed.Fast &&
                _speedButton.name.Contains("X2") == false)
                BuildSpeedButton();
            else if (GameOptions.Instance.GameSpeed == GameSpeed.Fastest &&
                _speedButton.name.Contains("X3") == false)
                BuildSpeedButton();

        }
	}
	//disables the buttons from being pressed when the tutorial is happening
	private IEnumerator DisableButtonsDuringDialogue()
	{
		// Locks the pause, speed, deconstruct and tower buttons until no dialogue is running and a
		// level exists, then unlocks them.
		_buttonsDisabled = true;
		
		GUIButton pauseButton = GameObject.Find("PauseButton").GetComponent<GUIButton>();
		GUIButton deconstructButton = GameObject.Find("DeconstructButton").GetComponent<GUIButton>();
        GameObject grenade = _grenadeButton;
		
		//disable the buttons while the dialogue runs
		pauseButton.disable();
		_speedButton.disable();
		deconstructButton.disable();
        // The grenade button is moved 9999 along z here and moved back by the same amount below;
        // the two shifts must stay paired or the button drifts.
        grenade.transform.position -= new Vector3(0,0,9999);
		
		for(int i=0; i < _towerGUIButtonControllers.Count; i++)
		{
			_towerGUIButtonControllers[i].disable();
		}
		
		//we will re-enable the buttons once the tutorial is done running
		while(LevelManager.Instance == null || LevelManager.Instance.CurrentLevel == null || DialogManager.Instance.IsRunningDialog)
		{		
			yield return null;
		}
		
	
		// Reached only once a LevelManager with a current level exists and no dialogue runs.
		pauseButton.enable();
		_speedButton.enable();
		deconstructButton.enable();
        grenade.transform.position += new Vector3(0,0,9999);
		
		for(int i=0; i < _towerGUIButtonControllers.Count; i++)
		{
			_towerGUIButtonControllers[i].enable();
		}
		
		_buttonsDisabled = false;
	}
	private void SetGUITowerColor(GameObject guiTower, Color color)
		//not super efficient
	{
		// Looks up the TowerBox child on each call; buttons without one are skipped silently.
		TowerBox towerBox = guiTower.GetComponentInChildren<TowerBox>();
		
		if(towerBox != null)
		{
			towerBox.SetIconColor(color);
		}
	}
	
	/// <summary>
	/// Sets every batched sprite to the color and calls Build only when at least one sprite
	/// actually changed, so an unchanged color costs no rebuild.
	/// </summary>
	private void SetSpriteBatchColor(tk2dStaticSpriteBatcher spriteBatch, Color color) {
		bool changedColors = false;
		
		foreach (tk2dBatchedSprite batchedSprite in spriteBatch.batchedSprites) 
		{
			if (batchedSprite.color != color) 
			{
				changedColors = true;
				batchedSprite.color = color;
			}
		}
		
		if (changedColors)
		{
			// Rebuild ONLY if changed
			spriteBatch.Build();
		}
	}
	
	public void PlayRecycleSound()
	{
		AudioController.Instance.PlayCachedSound(_towerRecycleSound, 0.1f);
	}
	
    //resets the cooldown of all buttons
    public void ResetAllCooldowns()
    {
        // StopCoroutine with a name stops every StartCooldown started by name on this object,
        // including those still waiting for players; the loop then clears each cover and flag.
        StopCoroutine("StartCooldown");
        foreach (GameObject button in _towerGUIButtons)
        {
            GUITowerButton ctBButton = button.GetComponent<GUITowerButton>();
            ctBButton.StopAnimating();
            ctBButton.SetCoverUpPercentage(0f);
            _isInCoolDown[ctBButton.TowerName] = false;
        }
    } //end ResetAllCooldowns()

    //named differently to keep consistency with other console commands and bypass ResetAllCooldowns() from seeing official commands
    private string ResetCooldowns(string[] options)
    {
        // Console entry point; the options array is not read and the returned text is shown as the
        // command result.
        ResetAllCooldowns();
        return "All cooldowns have been reset.";
    }
	
	public override void ButtonPressed(GUIButton button) {
		if (this.enabled) {
            // While the tutorial is in the SpawnEnemy state, every button except enemy buttons is
            // ignored.
            if(TutorialManager.Instance.TutorialState == TutorialState.SpawnEnemy)
            {
                //can only spawn enemies in the jb tutorial state
                if(button.tag != "EnemyButton")
                {
                    return;
                }
            }
            // Pressing any button other than deconstruct pops the deconstruct toggle back up.
            if (!button.name.Contains("DeconstructButton"))
            {
                _deconstructButton.SetIsDown(false);
            }
			if (button.tag == "TowerButton" && !_isWaiting) {
				GUITowerButton ctButtonController = button.GetComponent<GUITowerButton>();
				// Records whether this press hits the already selected button; ButtonUnpressed
				// reads it to decide between deselecting and selecting.
				_buttonIsAlreadySelected = ctButtonController == _pressedButton;
				if (!_buttonIsAlreadySelected) {
					_pressedButton = ctButtonController;
					_towerPrefab = Resources.Load(_pressedButton.TowerName) as GameObject;
					_tileHighlight.CurrentTower = _towerPrefab.GetComponent<BaseTowerController>();
					
					if(_towerPrefab.name.Contains(TowerName.Generator.ToString()) && TutorialManager.Instance.TutorialState == TutorialState.SelectGenerator)
					{
                        StartCoroutine(TutorialManager.Instance.NextTutorialState());
					}
                    if (_towerPrefab.name.Contains(TowerName.AttackTower.ToString()) && TutorialManager.Instance.TutorialState == TutorialState.SelectAttackTower)
                    {
                        StartCoroutine(TutorialManager.Instance.NextTutorialState());
                    }
					
					// Selection needs the tower to be affordable and off cooldown; the cooldown
					// lookup needs the name to have been registered in StartWhenReady.
					if (CheckCost(_pressedButton.TowerName) && !_isInCoolDown[_pressedButton.TowerName]) {
						// Valid tower selected
						
						// Play sound
						AudioController.Instance.PlayCachedSound(_towerSelectSound, 0.1f);
						
						// Update state
						IsBuilding = true;
						
						// Highlight selected
						BuildSelectHighlight(_pressedButton);
						
						// Register input events
						_interactionController.CastTileTouchEndedEvent -= DestroyTowerAt;
						// Each handler is removed before being added; removing a handler that is
						// not attached does nothing, so this keeps exactly one subscription
						// however often the button is pressed.
						_interactionController.CastTileTouchEndedEvent -= BuildTowerAt;
						_interactionController.CastTileTouchEndedEvent += BuildTowerAt;
						
						_interactionController.ScreenTouchMovedEvent -= MoveTowerAt;
						_interactionController.ScreenTouchEndedEvent -= DestroyDragTowerAt;
						_interactionController.ScreenTouchMovedEvent += MoveTowerAt;
						_interactionController.ScreenTouchEndedEvent += DestroyDragTowerAt;
						
						// Plan hero's arms
						Hero.HasTower = true;
						Hero.SetHeroActive(false);
						
						// Show the dragTower
						//	+ enable the tiles to change color when the tower is draged over them
						StartCoroutine(ShowDragTowerAndHighlight());
					}
					// Invalid, can't afford return to default state
					//Play sound
					else {
						// A failed selection plays the refusal clip and resets all placement state
						// through ClearBuilding.
						AudioController.Instance.PlayAudioEffect(_cantSelectSound);
						ClearBuilding();
					}
				}
			}
            else if (button.tag == "ConsumableButton")
			{
				GUIConsumableButton consumable = button as GUIConsumableButton;
				// Grenades fire on press and need both the saved and local counts above zero;
				// other consumables fire on unpress instead.
				if(consumable.TypeOfConsumable == ConsumableType.Grenade && 
						DataManager.Instance.ConsumableGrenade > 0 && 
						_grenades > 0) {
					consumable.UseConsumable();
				}
			}
            else if (button.tag == "EnemyButton" && !_isWaiting)
            {
                GUIEnemyButton enemyButtonController = button.GetComponent<GUIEnemyButton>();
                if (CheckEnemyCost(enemyButtonController.Cost))
                {
                    if(TutorialManager.Instance.TutorialState == TutorialState.SpawnEnemy)
                    {
                        StartCoroutine(TutorialManager.Instance.NextTutorialState());
                    }
                    JoulesBoxEnemyMultController.Instance.LightUp();
                    MultiplayerSpawner.Instance.Spawn((Resources.Load(enemyButtonController.EnemyName.ToString()) as GameObject),true,2);
                    // The cost is a float but the economy is decreased by its truncated int value:
                    // a cost of 12.7 passes the check against 12.7 but removes 12.
                    LevelManager.Instance.DecreaseEconomy((int)enemyButtonController.Cost);
                }
            }
		}
	}
	
	//creates the speed button and changes it's X value accordingly based on the GameOptions class
	private void BuildSpeedButton() 
	{
        // The button object is created once; later calls only realign its clip with the current
        // game speed.
        if (_speedButton == null) 
		{
            _speedButton = (Instantiate(Resources.Load("SpeedButton")) as GameObject).GetComponent<GUISwitchButton>();
            _speedButton.transform.parent = transform;
            _speedButton.transform.localPosition = new Vector3(110, -530, 0);
            _speedButton.transform.localScale = new Vector3(0.315f, 0.315f, 1);
        }
		
		if(FortressGameManager.Instance.CurrentGameMode != GameMode.Multiplayer)
        {
        	// Cycles the clip one step at a time until it shows the label for the current speed,
        	// logging an analytics event at each step.
        	if (GameOptions.Instance.GameSpeed == GameSpeed.Normal) 
			{
          		while (_speedButton.CurrentClip != "X1") 
				{
					LogSpeedChange();
                   _speedButton.CycleClip();         
        		}
        	} 
			else if (GameOptions.Instance.GameSpeed == GameSpeed.Fast) 
			{
          		while (_speedButton.CurrentClip != "X2") 
				{
					LogSpeedChange ();
                    _speedButton.CycleClip();
               	}
        	} 
			else if (GameOptions.Instance.GameSpeed == GameSpeed.Fastest) 
			{
          		while (_speedButton.CurrentClip != "X3") 
				{
					LogSpeedChange ();
                   	_speedButton.CycleClip();
               	}
        	}
        }
	}
	
	private void LogSpeedChange() 
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		// Logs the current GameOptions speed, not the clip being cycled past.
		parameters.Add("speed", GameOptions.Instance.GameSpeed.ToString());
		FlurryLoggingManager.Instance.LogEvent("Game Speed Changed", parameters, false);
	}
	
	private void BuildProgressBar() {
		Object protoProgressBar = Resources.Load("LevelProgress");
		GameObject progressBar = Instantiate(protoProgressBar) as GameObject;
		progressBar.transform.parent = transform;
		// Placed under this HUD at a fixed local position; nothing keeps a reference to it.
		progressBar.transform.localPosition = new Vector3(888, -518, -0.1f);
	}

	
	public override void ButtonUnpressed(GUIButton button) {
		if (this.enabled) {
			// The two upgrade buttons are matched by name first, before the tutorial gate below.
			if(button.name.Contains("HealthUpgradeButton"))
			{
				JoulesBoxEnemyMultController.Instance.HealthUpgradeSelected();
			}
            else if (button.name.Contains("SpeedUpgradeButton"))
            {
                JoulesBoxEnemyMultController.Instance.SpeedUpgradeSelected();
            }
            else
            {
                if (TutorialManager.Instance.TutorialState == TutorialState.SpawnEnemy)
                {
                    //can only spawn enemies in the jb tutorial state
                    if (button.tag != "EnemyButton")
                    {
                        return;
                    }
                }
				// Deconstruct mode swaps the tile-tap handler from BuildTowerAt to DestroyTowerAt
				// and hides the hero; releasing the toggle unhooks DestroyTowerAt and brings the
				// hero back.
				if (button.name.Contains ("DeconstructButton")) {
					_interactionController.CastTileTouchEndedEvent -= DestroyTowerAt;
					if (_deconstructButton.IsDown) {
						_interactionController.CastTileTouchEndedEvent -= BuildTowerAt;
						_interactionController.CastTileTouchEndedEvent += DestroyTowerAt;
						// Put away tools
						Hero.HasTower = true;
                        // Only an active hero drops its weapon and is deactivated.
                        if (Hero.IsActive)
                        {
						    Hero.DropWeapon();
						    Hero.SetHeroActive(false);
                        }
					} else {
						// Take out tools
						Hero.HasTower = false;
						Hero.SetHeroActive(true);
					}
				} else if (button.name.Contains ("PauseButton")) {
					PauseButtonPressed();
				} else if (button.tag == "TowerButton" && !_isWaiting) {
					// A second tap on the selected tower button cancels the selection.
					if (_buttonIsAlreadySelected) {
						IsBuilding = false;
						ClearBuilding();
					} else {
						_pressedButton = button.GetComponent<GUITowerButton>();
						_towerPrefab = Resources.Load (_pressedButton.TowerName) as GameObject;
						
						if (CheckCost (_pressedButton.TowerName) && !_isInCoolDown[_pressedButton.TowerName]) {
							// Valid tower selected
							
							//Update state
							IsBuilding = true;
							
							// Highlight selected
							BuildSelectHighlight(_pressedButton);
							
							// Register input events
							_interactionController.CastTileTouchEndedEvent -= DestroyTowerAt;
							_interactionController.CastTileTouchEndedEvent -= BuildTowerAt;
							_interactionController.CastTileTouchEndedEvent += BuildTowerAt;
							
							_interactionController.ScreenTouchMovedEvent -= MoveTowerAt;
							_interactionController.ScreenTouchEndedEvent -= DestroyDragTowerAt;
							// Tap-to-select path: drag handlers are not added yet;
							// StartSecondTapPlacement adds them on the next screen touch.
							_interactionController.ScreenTouchBeganEvent += StartSecondTapPlacement;
							
							// Plan hero's arms
							Hero.HasTower = true;
							Hero.SetHeroActive(false);
							
							_doubleTapPlacementIsEnabled = true;

                        } else {
							//Invalid, can't afford return to default state
							IsBuilding = false;
                            // Unlike the press path, an unaffordable tower here only clears the
                            // selection and plays no sound.
                            _pressedButton = null;
                            _towerPrefab = null;
                        }
					}
					_buttonIsAlreadySelected = false;
				} else if (button.name.Contains ("Speed")) {
					GUISwitchButton switchButton = button.GetComponent<GUISwitchButton>();
					// Each press steps the speed X1 to X2 to X3 and back to X1; Update then
					// rebuilds the button to match the new option.
					if (switchButton.CurrentClip == "X1") {
                        GameOptions.Instance.GameSpeed = GameSpeed.Fast;
					} else if (switchButton.CurrentClip == "X2") {
						GameOptions.Instance.GameSpeed = GameSpeed.Fastest;
					} else if (switchButton.CurrentClip == "X3") {
						GameOptions.Instance.GameSpeed = GameSpeed.Normal;
					}			
			} else
			if (button.tag == "ConsumableButton") {
				GUIConsumableButton consumable = button as GUIConsumableButton;
				// Grenades are excluded here because they were handled in ButtonPressed.
				if(consumable.TypeOfConsumable != ConsumableType.Grenade) {
					consumable.UseConsumable();
				}
			}
			}
			
		}
	}
	
	//unity callback when the iphone is backgrounded
	void OnApplicationPause(bool pauseStatus) 
	{
		//if this is true then that means the player has quit the app (and restarted) while playing - pause the game
		if(pauseStatus && PauseMenuController.Instance  == null && !LevelManager.Instance.AfterActionMenuLoaded) 
		{
			// pauseStatus is true when the app goes to the background; the pause menu opens only
			// if none is open and the after-action menu is not loaded.
			PauseButtonPressed();	
		}
		
	}
	
	private void PauseButtonPressed()
	{
		// Only non-multiplayer games stop time; the multiplayer menu opens while the match keeps
		// running.
		if(FortressGameManager.Instance.CurrentGameType != GameType.Multiplayer) {
			//pause the game
			Time.timeScale = 0;
			
			//show the pause menu
			GameObject pauseMenu = Instantiate(Resources.Load("PauseMenu")) as GameObject;
			pauseMenu.transform.parent = transform.parent;
			pauseMenu.transform.localPosition = new Vector3(0, 0, -20);
		}
		else
		{	
			GameObject pauseMenu = Instantiate(Resources.Load("MultiplayerPauseMenu")) as GameObject;
			pauseMenu.transform.parent = transform.parent;
			pauseMenu.transform.localPosition = new Vector3(0, 0, -20);
		}
	}
	
	private void BuildSelectHighlight(GUITowerButton button) {
		// Keeps at most one selection highlight, replacing any previous one.
		if (_selectHighlight != null) { 
			Destroy(_selectHighlight);
			_selectHighlight = null;
 		}
		
		Object protoHighlight = Resources.Load("TileHighlight");
		GameObject highlight = Instantiate(protoHighlight) as GameObject;
		
		TileHighlight tileHighlight = highlight.GetComponent<TileHighlight>();
		tileHighlight.ShowTileHighlight();
		// Borrows the tile highlight prefab as a visual only: after showing it, the TileHighlight
		// component, arrow and particle child are destroyed.
		Destroy(tileHighlight);
		
		GameObject arrow = highlight.transform.FindChild("Arrow").gameObject;
		Destroy(arrow);
		
		GameObject particleController = highlight.transform.FindChild("TileParticleController").gameObject;
		Destroy(particleController);
		
		// Sits 2 units above the button and slightly in front of it (z -0.1), scaled to 158 by 135
		// to frame the icon.
		highlight.transform.position = button.transform.position + new Vector3(0, 2, -0.1f);
		highlight.transform.localScale = new Vector3(158, 135, 1);
		
		_selectHighlight = highlight;
	}
	
	private bool CheckCost(string name)
	{
		Tower tower;
		// The return value of GetTower is not checked here; only the out value's Cost is compared
		// with the economy.
		TowerInfo.Instance.GetTower(name, out tower);
		return (tower.Cost <= LevelManager.Instance.Economy);
	}
    private bool CheckCost(Tower tower)
    {
        return (tower.Cost <= LevelManager.Instance.Economy);
    }
	
	/// <summary>
	/// Equal cost and economy counts as affordable.
	/// </summary>
	private bool CheckEnemyCost(float cost)
	{
		return (cost <= LevelManager.Instance.Economy);
	}
	
	private void StartSecondTapPlacement(InteractionController.ICTouch touch) {
		// Unsubscribes itself first, so only the first screen touch after selection is handled.
		_interactionController.ScreenTouchBeganEvent -= StartSecondTapPlacement;
		if (!_doubleTapPlacementIsEnabled) {
			return;
		}
		
		// Hooks the same drag and build handlers the press-and-drag path uses.
		_interactionController.CastTileTouchEndedEvent -= DestroyTowerAt;
		_interactionController.CastTileTouchEndedEvent -= BuildTowerAt;
		_interactionController.CastTileTouchEndedEvent += BuildTowerAt;
		
		_interactionController.ScreenTouchMovedEvent -= MoveTowerAt;
		_interactionController.ScreenTouchEndedEvent -= DestroyDragTowerAt;
		_interactionController.ScreenTouchMovedEvent += MoveTowerAt;
		_interactionController.ScreenTouchEndedEvent += DestroyDragTowerAt;
		
		StartCoroutine(ShowDragTowerAndHighlight());
	}
	
	private IEnumerator ShowDragTowerAndHighlight() {
		// Blocks tile highlighting during the 0.3 second delay; if the selection is cleared
		// meanwhile, no drag tower is made.
		_tileHighlightCanShow = false;
		
		if (_dragTower != null)	{
			Destroy(_dragTower);
			_dragTower = null;
		}
		
		yield return new WaitForSeconds(0.3f);
		
		if (_towerPrefab == null) {
			yield break;
		}
		
		_tileHighlightCanShow = true;
		
		MakeDragTower();
	}
	
	private void MakeDragTower() {
		if (_dragTower != null) {
			Destroy(_dragTower);
			_dragTower = null;
		}
		float yRotation = 0;
		// Player 2's drag preview is turned 180 degrees to face the other way.
		if (FortressGameManager.Instance.MyNumber == 2) {
			yRotation = 180;
		}
		
		// Spawned far off screen until the first MoveTowerAt moves it under the finger.
		_dragTower = Instantiate(
			_towerPrefab,
			new Vector3(-1000, -1000, -100),
			Quaternion.Euler(0, yRotation, 0))
			 as GameObject;
		
		// Set before the controller is destroyed; the collider, rigidbody and PhotonView go too,
		// so the copy is a visual only.
		_dragTower.GetComponent<BaseTowerController>().ShouldDieOnDisable = false;		
		Destroy(_dragTower.GetComponent<BaseTowerController>());
		Destroy(_dragTower.collider);
		Destroy(_dragTower.rigidbody);
		Destroy(_dragTower.GetComponent<PhotonView>());
		
		// Cleared tag and Default layer keep the preview out of tag- and layer-based lookups such
		// as the raycasts in this class.
		_dragTower.tag = string.Empty;
		_dragTower.layer = LayerMask.NameToLayer("Default");
	}
	
	private void DestroyDragTowerAt(InteractionController.ICTouch touch) {
		// Runs on touch end: ends dragging and removes the preview and selection highlight, but
		// leaves BuildTowerAt subscribed.
		_interactionController.ScreenTouchMovedEvent -= MoveTowerAt;
		_interactionController.ScreenTouchEndedEvent -= DestroyDragTowerAt;
		
		if (_dragTower != null) {
			Destroy(_dragTower);
			_dragTower = null;
		}
		
		if (_selectHighlight != null) {
			Destroy(_selectHighlight);
			_selectHighlight = null;
		}
	}
	
	private void MoveTowerAt(InteractionController.ICTouch touch) {
		if(_dragTower != null) {
			// Converts the touch to world space and pins the preview at z -3.
			Vector3 angelTouch = _camera.GetComponent<Camera>().ScreenToWorldPoint(touch.position);
			angelTouch.z = -3f;
			_dragTower.transform.position = angelTouch;
		}
	}
	
	private void BuildTowerAt(Vector3 point, Tile tile) {
		if (tile != null) {
			// build "mode"
			RaycastHit hit;
			int enemyLayerMask = 1 << LayerMask.NameToLayer(_enemyLayer);
			// Casts from 1000 units in front of the point along +z against the enemy layer to see
			// what stands on the tapped spot.
			bool foundEnemy = Physics.Raycast(point + new Vector3(0, 0, -1000), new Vector3(0, 0, 1), out hit, Mathf.Infinity, enemyLayerMask);
			
			AudioController.Instance.PlayCachedSound(_towerCreateSound, 0.1f);
			
			// A siege tower needs a rock under the point that has no siege tower yet; these early
			// returns skip the cleanup below, so the selection and BuildTowerAt stay hooked for
			// another tap.
			if (_towerPrefab.GetComponent<SiegeTowerController>()) {
				if (foundEnemy) {
 					GameObject enemy = hit.collider.gameObject;
					if (enemy.tag != "Rock") {
						// Can only place on rocks
						return;
					}
					
					if (enemy.GetComponent<PushableEnemy>().HasSiegeTower) {
						// Can only place if the rock doesn't already have one
						return;
					}
				} else {
					return;
				}
			} else {
				// Every other tower is refused on a rock.
				if (foundEnemy && hit.collider.gameObject.tag == "Rock") {
					return;
				}
			}
			
			// The tile itself decides placement; economy is only decreased when TowerInfo knows
			// the tower name.
			if (tile.CanTowerBePlaced(_towerPrefab.GetComponent<BaseTowerController>())) {
				Tower tower;
				if(TowerInfo.Instance.GetTower(_pressedButton.TowerName, out tower)) {
					LevelManager.Instance.DecreaseEconomy(tower.Cost);
				}
				
				float yRotationAmount = 0;
				// Towers on tiles whose name contains "Player2" are rotated 180 degrees.
				if (tile.name.Contains("Player2")) {
					yRotationAmount = 180;
				}

                // The id joins prefab name, current time and tile name, for example
                // "AttackTower12.5(Tile3)"; the layer follows the same left/right rule as
                // _enemyLayer but is decided by the tile.
                object[] instantiationData = new object[]
                {_towerPrefab.name + Time.time + "(" + tile.name + ")",                                                    //tower id
                    tile.name,                                                                                                  //tile info
                    FortressGameManager.Instance.CurrentGameMode != GameMode.Multiplayer || tile.name.Contains("Player1") ? "EnemyLeft" : "EnemyRight",  //what layer they should fight on
                    PhotonNetwork.time+0.5,                                                                                     //network time
                    DataManager.Instance.SavedUpgradeData[tower.TowerNameEnum].ToArray()                                        //tower upgrade info
                };
				// Creates the tower through Photon with group 0 and the data above; the cooldown
				// starts right after, and StartCooldown captures _pressedButton before it is
				// cleared further down.
				GameObject towerTemp = PhotonNetwork.Instantiate(
					_towerPrefab.name,
					new Vector3(point.x, point.y, _towerPrefab.transform.position.z),
					Quaternion.Euler(0, yRotationAmount, 0),
                    0, instantiationData);
                 //only start the cooldown in mp if everyone is ready to start
				StartCoroutine("StartCooldown", _pressedButton.TowerName);
				
				// The drag preview and highlight are removed once the tower is placed.
				if (_dragTower != null) {
					Destroy(_dragTower);
					_dragTower = null;
				}
				//if something is still highlighted we need to destroy the highlight object
				if (_selectHighlight != null) {
					Destroy(_selectHighlight);
					_selectHighlight = null;
				}
				
				// During the generator and attack tower tutorials, placing those towers records
				// them and advances the tutorial when it is waiting on that step.
				if(TutorialManager.Instance.Tutorial == Tutorial.Generator || TutorialManager.Instance.Tutorial == Tutorial.AttackTower)
				{
					if(_towerPrefab.name.Contains("Generator"))
					{
						TutorialManager.Instance.GeneratorPlaced = true;
						TutorialManager.Instance.Generator = towerTemp;
						if(TutorialManager.Instance.TutorialState == TutorialState.PlaceGenerator || TutorialManager.Instance.TutorialState == TutorialState.SelectGenerator)
						{
							StartCoroutine(TutorialManager.Instance.NextTutorialState());
						}
					}
					if(_towerPrefab.name.Contains("AttackTower"))
					{
						TutorialManager.Instance.AttackTowerPlaced = true;
						if(TutorialManager.Instance.TutorialState == TutorialState.PlaceAttackTower || TutorialManager.Instance.TutorialState == TutorialState.SelectAttackTower)
						{
							StartCoroutine(TutorialManager.Instance.NextTutorialState());
						}	
					}
					
				}
				//Otherwise lets make sure we re-activate hero, but let him keep his hammer
				//for fast tower placement purposes
				else
				{
					// Outside those tutorials the hero is reactivated immediately.
					Hero.HasTower = false;
					Hero.SetHeroActive(true);
				}
			}
		} else {
			// No tile or no tower selected, so reveal hero
			// This handles if the player clicks in a bad area to put their
			// tower down
			Hero.HasTower = false;
			// A tap that hits no tile cancels placement and brings the hero back.
			Hero.SetHeroActive(true);
		}
		
		// Cleanup dragging event for non-second-tap
		_interactionController.CastTileTouchEndedEvent -= BuildTowerAt;
		
		// Reveal hero (To handle second tap)
		Hero.HasTower = false;
		// This block runs on every path that reaches the end, whether or not a tower was built.
		Hero.SetHeroActive(true);
		
		// Clear the towerPrefab so we don't select it anymore, so
		// it doesn't show up as UI colored
		//
		// Also clear button since the state is pre-selection
		_towerPrefab = null;
		// Clearing the prefab also stops AttemptTileHighlight from showing anything.
		_pressedButton = null;
		
		_tileHighlightCanShow = false;
		
		// IsBuilding turns false one frame later, through the coroutine below.
		StartCoroutine(WaitAndSetIsBuildingToFalse());
	}
	
	private IEnumerator WaitAndSetIsBuildingToFalse() {
		// Hacky wait to help prevent double-tap bugs
		yield return null;
		
		// Set after one frame so input handled in the same frame still sees IsBuilding as true.
		IsBuilding = false;
	}
	
	private void DestroyTowerAt(Vector3 point, Tile tile) {
		if (tile != null) {
			// In multiplayer, towers can only be destroyed on tiles whose name matches the local
			// player's number.
			if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer) { 
				if (!((FortressGameManager.Instance.MyNumber == 1 && tile.name.Contains("Player1")) 
					||(FortressGameManager.Instance.MyNumber == 2 && tile.name.Contains("Player2")))) {
					return;
				}
			}
			RaycastHit raycastHit;
			
			// The ray starts at the camera's z but directly over the tapped x and y, so it runs
			// straight along z to the point.
			Vector3 rayPoint = _camera.transform.position;
			rayPoint.x = point.x;
			rayPoint.y = point.y;
			Ray ray = new Ray(
				rayPoint,
				point - rayPoint);
			
			// Only the Tower and Utility layers are hit.
			int towerLayerMask = 1 << LayerMask.NameToLayer("Tower");
			int utilityLayerMask = 1 << LayerMask.NameToLayer("Utility");
			int layerMask = towerLayerMask | utilityLayerMask;
			if (Physics.Raycast(ray, out raycastHit, Mathf.Infinity, layerMask)) {
				// The tower is found by the hit collider's name through FortressGameManager; Die
				// is called only when one is found.
				BaseTowerController towerController = FortressGameManager.Instance.GetTowerComponent(raycastHit.collider.name);
				if (towerController != null) {
					towerController.Die(true);
				}
			}
		}
	}
	#endregion

	#region movement/attack actions
	
	private void AttemptTileHighlight(Vector3 point, Tile tile) {
		if (_towerPrefab != null && tile != null && _tileHighlightCanShow) {
			// Turtle bombs highlight the first tile of the hovered lane instead of the hovered
			// tile.
			if (_towerPrefab.GetComponent<TurtleBombController>() != null) {
				_tileHighlight.CurrentTile = tile.CurrentLane.BeginningTile;
			} else {
				_tileHighlight.CurrentTile = tile;
			}
		} else {
			_tileHighlight.CurrentTile = null;
		}
	}
	
	private void StopTileHighlight(InteractionController.ICTouch touch) {
		// Any touch end hides the tile highlight.
		_tileHighlight.CurrentTile = null;
	}
	
	#endregion
	
	public void ClearBuilding()
	{
		_towerPrefab = null;
		_pressedButton = null;
		
		// Removes all five placement handlers whichever path added them; removing one that is not
		// attached does nothing.
		_interactionController.CastTileTouchEndedEvent -= DestroyTowerAt;
		_interactionController.CastTileTouchEndedEvent -= BuildTowerAt;
		_interactionController.ScreenTouchMovedEvent -= MoveTowerAt;
		_interactionController.ScreenTouchEndedEvent -= DestroyDragTowerAt;
		_interactionController.ScreenTouchBeganEvent -= StartSecondTapPlacement;
		_doubleTapPlacementIsEnabled = false;
		_tileHighlightCanShow = false;
		if (_dragTower != null) {
			Destroy(_dragTower);
			_dragTower = null;
		}
		if (_selectHighlight != null) {
			Destroy(_selectHighlight);
			_selectHighlight = null;
		}
		
		// Ends with the hero shown and without a tower.
		Hero.HasTower = false;
		Hero.SetHeroActive(true);
	}
	
	public void StartTowerCooldowns() {
        foreach (GameObject button in _towerGUIButtons)
        {
            GUITowerButton ctBButton = button.GetComponent<GUITowerButton>();
			Tower tower;
			if (TowerInfo.Instance.GetTower(ctBButton.TowerName, out tower)) {
				if (tower.StartOnCooldown) {
					// _pressedButton is set to each button just before its coroutine starts,
					// because StartCooldown reads it synchronously before its first yield.
					_pressedButton = ctBButton;
					StartCoroutine("StartCooldown", ctBButton.TowerName);
				}
			}
        }
		// Left null afterwards so no tower stays selected.
		_pressedButton = null;
	}
	
	/// <summary>
	/// The button is read from _pressedButton before the first yield, so clearing _pressedButton
	/// after starting this coroutine is allowed; nothing happens if either the name or the button
	/// is null.
	/// </summary>
	private IEnumerator StartCooldown(string towerName) {
		//we get a reference to the button that are ready to start when we call the coroutine, before entering the while loop
		GUITowerButton button = _pressedButton;
		//only wait in multiplayer if we need to
		while(FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer && RPCManager.Instance.WaitingForPlayers) 
		{
			// In multiplayer the cooldown does not begin until all players are ready.
			yield return null;
		}
		//only start if there is a reference to the tower
		if(towerName != null && button != null)
		{
			_isInCoolDown[towerName] = true;
			// The cover animates from 100 to 0 over the cooldown length taken from the table.
			button.AnimateOverTime(100f, 0f, _cooldowns[towerName]);
			
			// WaitForSeconds uses scaled time, so the pause menu's Time.timeScale of 0 also halts
			// the cooldown.
			yield return new WaitForSeconds(_cooldowns[towerName]);
			
			_isInCoolDown[towerName] = false;
			TowerBox towerBox = button.gameObject.GetComponentInChildren<TowerBox>();
			if(towerBox != null)
			{
				towerBox.PlayBorderGlow();
			}
		}
	}
	
	#region Destruction
	
	void OnDestroy() {
		// Destroys the shared tile highlight created in Start.
		if (_tileHighlight != null) {
			Destroy(_tileHighlight.gameObject);
			_tileHighlight = null;
		}
		
		// Removes the two subscriptions made in Start.
		_interactionController.CastTileTouchMovedEvent -= AttemptTileHighlight;
		_interactionController.ScreenTouchEndedEvent -= StopTileHighlight;
	}
	
	#endregion
	
	#region public methods
	public void Enable(bool enable) {
		// Disabling the component makes ButtonPressed and ButtonUnpressed ignore input and stops
		// Unity from calling Update.
		this.enabled = enable;
	}
	#endregion
} //end GameHUDMenuController
