/*
 * Runs scripted, step-by-step tutorials as small state machines on one lazily created component.
 * SetTutorial loads the arrow and text box prefabs and picks a tutorial, with its step set to
 * None. Each later run of the NextTutorialState coroutine performs exactly one step: it waits for
 * the hero if needed, then hands off to the coroutine for the active tutorial. That coroutine
 * reads the current step, shows or removes arrows, text boxes and voice lines, pauses or resumes
 * time, and stores the next step, so callers invoke NextTutorialState once per game event. Some
 * steps restart NextTutorialState themselves, and several wait for a screen touch or a timeout
 * through the MoveNextArea handler.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// This class is used to contain all the tutorial information and handle all tutorial logic.
/// </summary>
public class TutorialManager : MonoBehaviour
{

	/// <summary>
	/// Backing field for the singleton. It is filled only by the Instance getter, which adds a new
	/// component to the GameObject of TutorialScriptController.Instance. DestroyInstance clears it.
	/// </summary>
	private static TutorialManager _instance;

    // Tutorial member variables
    private TutorialState       _tutorialState;

    // Member variables to spawn arrows, game objects, and text boxes
    private GameObject          _arrow;
    /// <summary>
    /// Long arrow used only by the quick-match tutorial. It is parented to the main camera and
    /// removed with a direct Destroy in the camera-pan steps, because DestroyArrow only handles
    /// _arrow.
    /// </summary>
    private GameObject          _longArrow;
    /// <summary>
    /// The text box currently shown. Most steps call DestroyTextBox before making a new one, so
    /// only one is on screen. The Riggs countdown also sets it to null, so its own null check can
    /// tell whether it has already made one.
    /// </summary>
    private GameObject          _textBox;
    /// <summary>
    /// Enemy the weapon and generator tutorials work with, supplied from outside through Huggable.
    /// Steps that place an arrow over it or read its EnemyBase assume it is non-null. The
    /// completion branches clear it.
    /// </summary>
    private GameObject          _spawnedHuggable;

    // Member variables to determine what tutorial is playing
    private Tutorial            _tutorial;
    /// <summary>
    /// Cleared at the start of every NextTutorialState run and refilled only when _needToSetHero is
    /// true. Steps of tutorials set up with that flag false therefore must not touch it.
    /// </summary>
    private HeroBase            _hero;

    // Game buttons which are needed for tutorial
    private GameObject          _generatorButton;
    /// <summary>
    /// Both button references are supplied from outside; the AttackTower property writes this one.
    /// NextTutorialState dispatches to the Generator and AttackTower tutorials only while the
    /// matching reference is non-null. Their first arrow is placed 110 units below the button and
    /// turned 180 degrees about z.
    /// </summary>
    private GameObject          _attackTowerButton;

    // Member variables that deal with buttons and what is being pressed
    private bool _generatorPlaced = false;
    /// <summary>
    /// Placement flags written from outside through GeneratorPlaced and AttackTowerPlaced. The
    /// Generator tutorial clears both when it starts, and its steps skip the arrow hints once the
    /// matching flag is true.
    /// </summary>
    private bool _attackTowerPlaced = false;
    /// <summary>
    /// Set by SetTutorial for each tutorial. When true, NextTutorialState waits for the HUD's hero
    /// before dispatching.
    /// </summary>
    private bool _needToSetHero = false;

    /// <summary>
    /// Name of the element the current step expects, exposed read-only through ButtonToBePressed.
    /// Steps overwrite it as they advance, and nothing in this class clears it, so it keeps its
    /// last value after a tutorial ends.
    /// </summary>
    private string _buttonTobeSelected;

    // Loaded GameObjects for faster speed
    private GameObject _loadedArrow;
    /// <summary>
    /// Prefabs loaded from Resources by SetTutorial: the arrow as "TutorialArrow" and this one as
    /// "TutorialTextBox". The steps clone them with Instantiate, so SetTutorial must run before any
    /// step that creates an arrow or text box.
    /// </summary>
    private GameObject _loadedTextBox;

    /// <summary>
    /// Set to true by MoveNextArea when a touch begins while it is subscribed. Each timed wait
    /// clears it first, then loops until it turns true or the timeout passes, so a touch from an
    /// earlier wait never ends the next one.
    /// </summary>
    private bool _moveNext = false;

    /// <summary>
    /// Touch flags used only by the Riggs countdown, through ScreenTouched and ScreenReleased. They
    /// start as touched and not released. The countdown puts them back to these values when it
    /// finishes, so the next countdown starts from the same point.
    /// </summary>
    private bool _screenTouched = true;
    private bool _screenReleased = false;

    /// <summary>
    /// Guard for the quick-match camera-pan steps. PanCamera sets it before its touch wait and
    /// clears it afterwards. A NextTutorialState call that arrives during that wait then matches no
    /// branch, instead of running the step a second time.
    /// </summary>
    private bool _hasBeenCalled = false;

    public string ButtonToBePressed
    {
        get { return _buttonTobeSelected; }
    }

    /// <summary>
    /// Set Generator Placed.
    /// </summary>
    public bool GeneratorPlaced
    {
        set { _generatorPlaced = value; }
    }

    /// <summary>
    /// Set Attack Tower Placed.
    /// </summary>
    public bool AttackTowerPlaced
    {
        set { _attackTowerPlaced = value; }
    }

    /// <summary>
    /// Get the tutorial type
    /// </summary>
    public Tutorial Tutorial
    {
        get { return _tutorial; }
    }


    /// <summary>
    /// Label made from the "TextMeshesPrefab" resource in the grenade tutorial. It starts as a
    /// child of the drag arrow; DragGrenade replaces it with a free-standing copy placed from the
    /// arrow's transform, and DropGrenade destroys it.
    /// </summary>
    private GameObject _textObject;

    public GameObject Huggable
    {
        // Other code stores the enemy here. The weapon tutorials read it when deciding whether to
        // point an arrow at it.
        set { _spawnedHuggable = value; }
        get { return _spawnedHuggable; }
    }

    /// <summary>
    /// Function to keep tract of Generator Buttons
    /// </summary>
    public GameObject GeneratorButton
    {
        set { _generatorButton = value; }
    }

    /// <summary>
    /// Get/Set the generator game object
    /// </summary>
    public GameObject Generator { get; set; }

    /// <summary>
    /// Function to keep track of Attack Tower buttons
    /// </summary>
    public GameObject AttackTower
    {
        // Despite the property name, the value is stored as the attack tower button, which the
        // AttackTower tutorial uses to place its first arrow.
        set { _attackTowerButton = value; }
    }

    /// <summary>
    /// Function to get the Tutorial Manager instance
    /// </summary>
    public static TutorialManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // The first access adds a TutorialManager to the GameObject owned by
                // TutorialScriptController.Instance, so that controller must already exist. A new
                // component starts with default fields, so SetTutorial must run before any step.
                _instance = TutorialScriptController.Instance.gameObject.AddComponent<TutorialManager>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Function to get the tutorial state.
    /// </summary>
    public TutorialState TutorialState
    {
        get { return _tutorialState; }
    }

    /// <summary>
    /// Function to destroyInstance singleton
    /// </summary>
    public static void DestroyInstance()
    {
        if (_instance != null)
        {
            // Only the component is destroyed, not its GameObject. The field is cleared either
            // way, so the next Instance access creates a fresh component.
            Destroy(_instance);
        }
        _instance = null;
    }

    /// <summary>
    /// Function to reset the Instance.
    /// </summary>
    public static void ResetTutorial()
    {
        if (_instance != null)
        {
            // Only the tutorial and its step are reset. Arrows, text boxes, placement flags and
            // the expected button name stay as they are, so callers destroy visuals themselves.
            // With no instance, the call does nothing.
            _instance._tutorialState = TutorialState.None;
            _instance._tutorial = Tutorial.None;
        }
    }

    /// <summary>
    /// Function to wait until getting the hero from the game state.
    /// </summary>
    /// <returns></returns>
    public IEnumerator NextTutorialState()
    {
        // The hero is cleared on every run, so a reference from before a level reload is never
        // used. It is refilled below only for tutorials that need it.
        _hero = null;

        // With current setup in tutorial important game objects are reseting
        // after load level. As a result for the current tutorialmanager's
        // script we need to wait hero from its new spawn.
        if (_needToSetHero)
        {
            // Polls once per frame until both the HUD controller and its hero exist.
            while (GameHUDMenuController.Instance == null || GameHUDMenuController.Instance.Hero == null)
            {
                yield return null;
            }
            _hero = GameHUDMenuController.Instance.Hero;
        }
        

        // Oliver, Graham and Riggs run only on level 1 of campaigns 1, 2 and 3 respectively.
        // Generator and AttackTower run only on level 2 of campaign 1, and only once their button
        // is registered. The other tutorials run at any level. When no branch matches, the run
        // ends after the optional hero wait. Each yield return StartCoroutine suspends this run
        // until the chosen step coroutine finishes.
        if(_tutorial == Tutorial.Oliver && CampaignManager.Instance.CurrentLevel == 1 && CampaignManager.Instance.CurrentCampaign == 1)
        {
            yield return StartCoroutine(NextOliverState());
        }
        else if (_tutorial == Tutorial.Graham && CampaignManager.Instance.CurrentLevel == 1 && CampaignManager.Instance.CurrentCampaign == 2)
        {
            yield return StartCoroutine(NextGrahamState());
        } 
        
        else if (_tutorial == Tutorial.Riggs && CampaignManager.Instance.CurrentLevel == 1 && CampaignManager.Instance.CurrentCampaign == 3)
        {
            yield return StartCoroutine(NextRiggsState());
        }

        else if (_tutorial == Tutorial.Generator && CampaignManager.Instance.CurrentLevel == 2 && CampaignManager.Instance.CurrentCampaign == 1 &&
                    _generatorButton != null)
        {
            yield return StartCoroutine(NextGeneratorState());
        }
        else if (_tutorial == Tutorial.AttackTower && CampaignManager.Instance.CurrentLevel == 2 && CampaignManager.Instance.CurrentCampaign == 1 &&
                    _attackTowerButton != null)
        {
            yield return StartCoroutine(NextAttackTowerState());
        }
        else if (_tutorial == Tutorial.Consumable)
        {
            yield return StartCoroutine(NextPurchaseConsumableState());
        }
        else if (_tutorial == Tutorial.Upgrade)
        {
            yield return StartCoroutine(NextUpgradeState());
        }
        else if (_tutorial == Tutorial.StartQuickMatch)
        {
            yield return StartCoroutine(NextStartQuickMatchState());
        }
        else if(_tutorial == Tutorial.QuickMatch)
        {
            yield return StartCoroutine(NextQuickMatchState());
        }
        else if(_tutorial == Tutorial.Grenade)
        {
            yield return StartCoroutine(NextGrenadeState());
        }
    }

    /// <summary>
    /// Function to go through teh tutorial states for the Generator state.
    /// </summary>
    /// <returns></returns>
    private IEnumerator NextGeneratorState()
    {
        // None clears the placement flags and goes to WaitForSpawn. WaitForSpawn waits 5 seconds,
        // then either skips ahead if a generator was placed or pauses the game with an arrow under
        // the generator button (SelectGenerator). SelectGenerator moves the arrow to a fixed spot
        // (PlaceGenerator), and PlaceGenerator goes to HuggableGrabbed, which hands over to the
        // AttackTower tutorial. The hero is switched off on every call and back on only once the
        // enemy is grabbed.
        _hero.SetHeroActive(false);

        if (_tutorialState == TutorialState.HuggableGrabbed)
        {
            // Needs _spawnedHuggable set, with an EnemyBase component. The loop checks IsGrabbed
            // once per frame and holds this run open until it turns true.
            EnemyBase huggableController = _spawnedHuggable.GetComponent<EnemyBase>();

            while (!huggableController.IsGrabbed)
            {
                yield return null;
            }
            _hero.SetHeroActive(true);
            _spawnedHuggable = null;
            // Switching the tutorial here makes the next NextTutorialState call dispatch to
            // NextAttackTowerState, starting from None.
            _tutorial = Tutorial.AttackTower;
            _tutorialState = TutorialState.None;
        }
        else if(_tutorialState == TutorialState.PlaceGenerator)
        {
            DestroyArrow();
            _tutorialState = TutorialState.HuggableGrabbed;
            // NextTutorialState is restarted without yielding, so the HuggableGrabbed wait runs in
            // its own coroutine while this one finishes. The hero wait runs again first, because
            // _needToSetHero is still true for this tutorial.
            GameOptions.Instance.ResetTimeScale(true);
            StartCoroutine(NextTutorialState());
        }
        else if (_tutorialState == TutorialState.SelectGenerator)
        {
            // If the generator is not yet placed, the arrow under the button is replaced by one at
            // the fixed point (460, 350, -3). If it was already placed, the step jumps straight to
            // HuggableGrabbed and restarts.
            if (!_generatorPlaced)
            {
                DestroyArrow();
                _arrow = Instantiate(_loadedArrow) as GameObject;
                _arrow.transform.position = new Vector3(460.0f, 350.0f, -3.0f);
                _tutorialState = TutorialState.PlaceGenerator;
            }
            else
            {
                DestroyArrow();
                _tutorialState = TutorialState.HuggableGrabbed;
                GameOptions.Instance.ResetTimeScale(true);
                StartCoroutine(NextTutorialState());
            }
        }
        else if (_tutorialState == TutorialState.WaitForSpawn)
        {
            
            if(!_generatorPlaced)
            {
                // WaitForSeconds counts scaled time, so this wait advances only while
                // Time.timeScale is above zero. The flag is checked again afterwards because the
                // generator may be placed during the wait.
                yield return new WaitForSeconds(5.0f);

                if(_generatorPlaced)
                {
                    _tutorialState = TutorialState.HuggableGrabbed;
                    StartCoroutine(NextTutorialState());
                }
                else
                {
                    _arrow = Instantiate(_loadedArrow) as GameObject;
                    _arrow.transform.position = _generatorButton.gameObject.transform.position + new Vector3(0.0f, -110.0f, 0.0f);
                    _arrow.transform.eulerAngles = new Vector3(0.0f, 0.0f, 180.0f);
                    _tutorialState = TutorialState.SelectGenerator;
                    // Both the engine time scale and the game's own pause flag are set, so the
                    // level holds until the player acts on the arrow.
                    Time.timeScale = 0.0f;
                    FortressGameManager.Instance.IsPaused = true;
                }
            }
            else
            {
                // A generator placed before this step skips the hint entirely: no arrow, no pause,
                // straight to HuggableGrabbed.
                _tutorialState = TutorialState.HuggableGrabbed;
                StartCoroutine(NextTutorialState());
            }
        }
        else if (_tutorialState == TutorialState.None)
        {
            // Both placement flags are cleared so that earlier placements do not skip this
            // tutorial's hints.
            _generatorPlaced = false;
            _attackTowerPlaced = false;
            _tutorialState = TutorialState.WaitForSpawn;
            GameOptions.Instance.ResetTimeScale(true);
        }

        // This trailing yield makes every branch take at least one frame before the caller's yield
        // return StartCoroutine resumes.
        yield return null;
    }

    /// <summary>
    /// Function to go through the tutorial states for the Attack Tower state.
    /// </summary>
    /// <returns></returns>
    private IEnumerator NextAttackTowerState()
    {
        // None grants 50 economy, stops time and shows an arrow under the attack tower button
        // (SelectAttackTower). SelectAttackTower either points to a spot for the tower
        // (PlaceAttackTower) or ends the tutorial if a tower is already placed. PlaceAttackTower
        // ends it and forgets the generator. Ending sets both the tutorial and its step to None
        // and calls ResetTimeScale. Unlike the generator flow, this method never touches the hero.
        if (_tutorialState == TutorialState.PlaceAttackTower)
        {
            DestroyArrow();

            _tutorial = Tutorial.None;
            _tutorialState = TutorialState.None;

            Generator = null;
            GameOptions.Instance.ResetTimeScale(true);
        }
        else if (_tutorialState == TutorialState.SelectAttackTower)
        {
            if (!_attackTowerPlaced)
            {
                DestroyArrow();
                _arrow = Instantiate(_loadedArrow) as GameObject;

                // The hint is placed relative to the generator only when the generator sits left
                // of x = 210. For example, a generator at (150, 300, 0) puts the arrow at (240,
                // 370, 0). A generator at x = 210 or more, or no generator at all, uses the fixed
                // point (200, 350, -3).
                if(Generator != null)
                {
                    if (Generator.transform.position.x < 210.0f)
                    {
                        _arrow.transform.position = Generator.transform.position + new Vector3(90.0f, 70.0f, 0.0f);
                    }
                    else
                    {
                        _arrow.transform.position = new Vector3(200.0f, 350.0f, -3.0f);
                    }
                }
                else
                {
                    _arrow.transform.position = new Vector3(200.0f, 350.0f, -3.0f);
                }
                
                _tutorialState = TutorialState.PlaceAttackTower;
            }
            else
            {
                DestroyArrow();

                _tutorial = Tutorial.None;
                _tutorialState = TutorialState.None;

                GameOptions.Instance.ResetTimeScale(true);
            }
        }
        else if (_tutorialState == TutorialState.None)
        {
            // Economy is raised before time is stopped. Only Time.timeScale is set here, not the
            // game's IsPaused flag as in the Generator steps.
            LevelManager.Instance.IncreaseEconomy(50);

            Time.timeScale = 0.0f;

            _arrow = Instantiate(_loadedArrow) as GameObject;
            _arrow.transform.position = _attackTowerButton.gameObject.transform.position  + new Vector3(0.0f, -110.0f, 0.0f);
            _arrow.transform.eulerAngles = new Vector3(0.0f, 0.0f, 180.0f);

            _tutorialState = TutorialState.SelectAttackTower;
        }

        yield return null;
    }

    /// <summary>
    /// Function to go through the tutorials states for the Oliver state.
    /// </summary>
    /// <returns></returns>
    private IEnumerator NextOliverState()
    {
        // None resumes time and goes to WaitForSpawn. WaitForSpawn waits 5 seconds and until the
        // hero is neither picking up nor dropping, then takes one of three outcomes: an arrow at
        // its prefab position (PickupWeapon), an arrow above a living enemy (UseWeapon), or the
        // end of the tutorial. PickupWeapon moves that arrow above the enemy (UseWeapon), and
        // UseWeapon removes it and ends. Each hint stops time and sets the game's pause flag.
        if (_tutorialState == TutorialState.UseWeapon)
        {
            Destroy(_arrow);
            _spawnedHuggable = null;
            GameOptions.Instance.ResetTimeScale(true);
            ResetTutorial();
        }
        else if (_tutorialState == TutorialState.PickupWeapon)
        {
            // Reuses the arrow made in WaitForSpawn, so _arrow and _spawnedHuggable must both be
            // set. The arrow sits 80 units above the enemy.
            _arrow.transform.position = _spawnedHuggable.transform.position + new Vector3(0.0f, 80.0f, 0.0f);

            _tutorialState = TutorialState.UseWeapon;

            Time.timeScale = 0.0f;
            FortressGameManager.Instance.IsPaused = true;
        }
        else if (_tutorialState == TutorialState.WaitForSpawn)
        {
            yield return new WaitForSeconds(5.0f);

            // Polls each frame, so the checks below see the hero after any pick-up or drop has
            // finished.
            while (_hero.PickingUp || _hero.Dropping)
            {
                yield return null;
            }

            // If the hero has not picked up and is not picking up, the pick-up hint follows.
            // Otherwise, if an enemy is stored and its component, looked up by GameObject name
            // through FortressGameManager, is not dead, the use hint follows. In any other case
            // the tutorial ends at once.
            if (!_hero.PickedUp && !_hero.PickingUp)
            {
                _arrow = Instantiate(_loadedArrow) as GameObject;
                _tutorialState = TutorialState.PickupWeapon;

                Time.timeScale = 0.0f;
                FortressGameManager.Instance.IsPaused = true;
            }
            else if (_spawnedHuggable != null && !FortressGameManager.Instance.GetEnemyComponent(_spawnedHuggable.name).IsDead)
            {
                _arrow = Instantiate(_loadedArrow) as GameObject;
                _arrow.transform.position = _spawnedHuggable.transform.position + new Vector3(0.0f, 80.0f, 0.0f);

                _tutorialState = TutorialState.UseWeapon;

                Time.timeScale = 0.0f;
                FortressGameManager.Instance.IsPaused = true;
            }
            else
            {
                Destroy(_arrow);
                _spawnedHuggable = null;
                GameOptions.Instance.ResetTimeScale(true);
                ResetTutorial();
            }
        }
        else if (_tutorialState == TutorialState.None)
        {
            _tutorialState = TutorialState.WaitForSpawn;
            GameOptions.Instance.ResetTimeScale(true);
        }

        yield return null;
    }

    #region Graham

    /// <summary>
    /// Function to go through the states for Graham tutorial.
    /// </summary>
    /// <returns></returns>
    private IEnumerator NextGrahamState()
    {
        // Follows the Oliver steps with some differences. It also hides the HUD and switches the
        // hero off when it starts, and switches the hero back on after the 5 second wait. Its
        // arrows go to the BeginningTile of the enemy's Lane instead of above the enemy. The
        // UseWeapon step turns the HUD back on before ending.
        if (_tutorialState == TutorialState.UseWeapon)
        {
            Destroy(_arrow);
            _spawnedHuggable = null;
            GameOptions.Instance.ResetTimeScale(true);
            GameHUDMenuController.Instance.Enable(true);
            ResetTutorial();
        }
        else if (_tutorialState == TutorialState.PickupWeapon)
        {
            // The offset here is zero, while the WaitForSpawn route adds 30 on y, so the two
            // routes to UseWeapon place the arrow slightly differently. This requires the enemy's
            // EnemyBase to have a Lane and a BeginningTile.
            _arrow.transform.position = _spawnedHuggable.GetComponent<EnemyBase>().Lane.BeginningTile.transform.position +
                new Vector3(0.0f, 0.0f, 0.0f);

            _tutorialState = TutorialState.UseWeapon;

            Time.timeScale = 0.0f;
            FortressGameManager.Instance.IsPaused = true;
        }
        else if (_tutorialState == TutorialState.WaitForSpawn)
        {
            yield return new WaitForSeconds(5.0f);
            // The hero switched off by the None step comes back on here, before the pick-up checks
            // read its state.
            _hero.SetHeroActive(true);

            while (_hero.PickingUp || _hero.Dropping)
            {
                yield return null;
            }

            if (!_hero.PickedUp && !_hero.PickingUp)
            {
                _arrow = Instantiate(_loadedArrow) as GameObject;
                _tutorialState = TutorialState.PickupWeapon;

                Time.timeScale = 0.0f;
                FortressGameManager.Instance.IsPaused = true;
            }
            else if (_spawnedHuggable != null && !FortressGameManager.Instance.GetEnemyComponent(_spawnedHuggable.name).IsDead)
            {
                _arrow = Instantiate(_loadedArrow) as GameObject;

                _arrow.transform.position = _spawnedHuggable.GetComponent<EnemyBase>().Lane.BeginningTile.transform.position +
                    new Vector3(0.0f, 30.0f, 0.0f);

                _tutorialState = TutorialState.UseWeapon;

                Time.timeScale = 0.0f;
                FortressGameManager.Instance.IsPaused = true;
            }
            else
            {
                Destroy(_arrow);
                _spawnedHuggable = null;
                GameOptions.Instance.ResetTimeScale(true);
                ResetTutorial();
            }
        }
        else if (_tutorialState == TutorialState.None)
        {
            _tutorialState = TutorialState.WaitForSpawn;
            GameOptions.Instance.ResetTimeScale(true);
            // The HUD is hidden and the hero switched off while the tutorial waits for the enemy.
            GameHUDMenuController.Instance.Enable(false);
            _hero.SetHeroActive(false);
        }

        yield return null;
    }

    #endregion

    #region Riggs

    /// <summary>
    /// Function to go through the states for Riggs Tutorial.
    /// </summary>
    /// <returns></returns>
    private IEnumerator NextRiggsState()
    {
        // Runs the same steps as Graham, but with arrows above the enemy and their text hidden
        // through DontShowText. The UseWeapon step also runs a hold-to-count-down before ending.
        // It listens for touch begin and end, shows a number label above the arrow, and finishes
        // only after 2 seconds of real time with no release.
        if (_tutorialState == TutorialState.UseWeapon)
        {
            DestroyTextBox();
            // Nulled right after the destroy, so the null check in the loop below is true at once,
            // without depending on when the deferred Destroy completes.
            _textBox = null;
            InteractionController.Instance.ScreenTouchBeganEvent += ScreenTouched;
            InteractionController.Instance.ScreenTouchEndedEvent += ScreenReleased;
            // Number label from the "TutorialNumberText" resource, placed 30 units above the arrow
            // and parented to it so it follows the arrow.
            var go = Instantiate(Resources.Load("TutorialNumberText")) as GameObject;

            var countDown = go.GetComponent<TextMesh>();
            countDown.transform.position = _arrow.transform.position + new Vector3(0.0f, 30.0f, -2.0f);

            countDown.transform.parent = _arrow.transform;

            // Real time is used because realtimeSinceStartup ignores Time.timeScale, which the
            // hint steps leading here set to 0.
            var time = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup < time + 2.0f)
            {
                // A release, or no touch since the last restart, restarts the 2 second window and
                // shows "2". Clearing the flags keeps the window restarting every frame until a
                // new touch begins. Example: a touch held from 0 s shows "1" after 1 s and ends
                // the loop at 2 s; a release at 1.5 s restarts it, and a new touch at 4 s ends the
                // loop at 6 s. The first restart also creates the text box and its voice line,
                // once.
                if (_screenReleased || !_screenTouched) 
                {
                    _screenTouched = false;
                    _screenReleased = false;
                    countDown.text = "2";
                    time = Time.realtimeSinceStartup;
                    if (_textBox == null)
                    {
                        _textBox = Instantiate(_loadedTextBox) as GameObject;
                        _textBox.transform.position = new Vector3(500.0f, 300.0f, -35.0f);
                        _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, 0);
                        AudioController.Instance.LoadAndPlayVoice(TutorialScriptController.Instance.GetCurrentStateAudio(_tutorial, _tutorialState, 0));
                    }
                }
                else if (Time.realtimeSinceStartup > time + 1.0f)
                {
                    // Shown once more than 1 second has passed since the last restart. Until the
                    // first restart, the label keeps the text it had in the prefab.
                    countDown.text = "1";
                }
                yield return null;
            }
            countDown.text = "0";

            // One frame passes with "0" on screen before the cleanup below removes the arrow and,
            // with it, the child label.
            yield return null;
            
            // Both handlers are removed here; while attached, they keep changing the countdown
            // flags on every touch.
            InteractionController.Instance.ScreenTouchBeganEvent -= ScreenTouched;
            InteractionController.Instance.ScreenTouchEndedEvent -= ScreenReleased;
            DestroyArrow();
            DestroyTextBox();
            _spawnedHuggable = null;
            GameOptions.Instance.ResetTimeScale(true);
            GameHUDMenuController.Instance.Enable(true);
            // The flags go back to their starting values so a later countdown begins as if the
            // finger were already down.
            _screenTouched = true;
            _screenReleased = false;
            ResetTutorial();
        }
        else if (_tutorialState == TutorialState.PickupWeapon)
        {
            _arrow.transform.position = _spawnedHuggable.transform.position + new Vector3(0.0f, 80.0f, 0.0f);

            _tutorialState = TutorialState.UseWeapon;

            Time.timeScale = 0.0f;
            FortressGameManager.Instance.IsPaused = true;
        }
        else if (_tutorialState == TutorialState.WaitForSpawn)
        {
            yield return new WaitForSeconds(5.0f);
            _hero.SetHeroActive(true);

            while (_hero.PickingUp || _hero.Dropping)
            {
                yield return null;
            }

            if (!_hero.PickedUp && !_hero.PickingUp)
            {
                _arrow = Instantiate(_loadedArrow) as GameObject;
                _arrow.GetComponent<BoucingArrow>().DontShowText = true;
                _tutorialState = TutorialState.PickupWeapon;

                Time.timeScale = 0.0f;
                FortressGameManager.Instance.IsPaused = true;
            }
            else if (_spawnedHuggable != null && !FortressGameManager.Instance.GetEnemyComponent(_spawnedHuggable.name).IsDead)
            {
                _arrow = Instantiate(_loadedArrow) as GameObject;
                _arrow.transform.position = _spawnedHuggable.transform.position + new Vector3(0.0f, 80.0f, 0.0f);
                _arrow.GetComponent<BoucingArrow>().DontShowText = true;
                _tutorialState = TutorialState.UseWeapon;

                Time.timeScale = 0.0f;
                FortressGameManager.Instance.IsPaused = true;
            }
            else
            {
                Destroy(_arrow);
                _spawnedHuggable = null;
                GameOptions.Instance.ResetTimeScale(true);
                ResetTutorial();
            }
        }
        else if (_tutorialState == TutorialState.None)
        {
            _tutorialState = TutorialState.WaitForSpawn;
            GameOptions.Instance.ResetTimeScale(true);
            GameHUDMenuController.Instance.Enable(false);
            _hero.SetHeroActive(false);
        }

        yield return null;
    }

    #endregion

    #region Purchase

    /// <summary>
    /// Function to go through the states of purchasing consumable item
    /// </summary>
    /// <returns></returns>
    private IEnumerator NextPurchaseConsumableState()
    {
        // Has two steps. None shows an arrow at (750, 250, -35) with a text box above it and a
        // voice line, and names "BuyGrenade" as the expected element. The next call removes both
        // and ends, with tutorial and step at None.
        if (_tutorialState == TutorialState.PurchaseConsumable)
        {
            DestroyArrow();
            DestroyTextBox();

            _tutorial = Tutorial.None;
            _tutorialState = TutorialState.None;
        }
        else if (_tutorialState == TutorialState.None)
        {
            _arrow = Instantiate(_loadedArrow) as GameObject;
            _arrow.transform.position = new Vector3(750.0f, 250.0f, -35.0f);

            _textBox = Instantiate(_loadedTextBox) as GameObject;
            _textBox.transform.position = new Vector3(750.0f, 395.0f, -35.0f);
            // Text and audio are looked up with the step value before it is advanced, so this
            // opening message is keyed by TutorialState.None. The other steps follow the same
            // order.
            _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, 0);
            // Any voice line still playing is stopped before the new one is loaded.
            AudioController.Instance.StopVoiceAudio();
            AudioController.Instance.LoadAndPlayVoice(TutorialScriptController.Instance.GetCurrentStateAudio(_tutorial, _tutorialState, 0));
            _buttonTobeSelected = "BuyGrenade";
            
            _tutorialState = TutorialState.PurchaseConsumable;
        }

        yield return null;
    }

    #endregion

    #region Upgrade

    /// <summary>
    /// Walks the menu one element at a time, each step naming the element it expects. None names
    /// AllTabButton (PressAllTab), PressAllTab names GeneratorBox (SelectGenerator), and
    /// SelectGenerator names UpgradeButton (SelectUpgrade). SelectUpgrade plays three messages and
    /// names um_TalentB1 (SelectCost), SelectCost plays two and names BuyButton (SelectBuy), and
    /// SelectBuy names UpgradeBack (ExitUpgradeMenu). ExitUpgradeMenu removes the visuals and ends.
    /// </summary>
    private IEnumerator NextUpgradeState()
    {
        if (_tutorialState == TutorialState.ExitUpgradeMenu)
        {
            DestroyArrow();
            DestroyTextBox();

            _tutorial = Tutorial.None;
            _tutorialState = TutorialState.None;
        }

        else if(_tutorialState == TutorialState.SelectBuy)
        {
            DestroyArrow();
            DestroyTextBox();
            _arrow = Instantiate(_loadedArrow) as GameObject;
            _arrow.transform.position = new Vector3(350.0f, 380.0f, -48.0f);
            _arrow.transform.eulerAngles = new Vector3(0.0f, 0.0f, -90.0f);
            _arrow.GetComponent<BoucingArrow>().IsHorizontal = true;

            _textBox = Instantiate(_loadedTextBox) as GameObject;
            _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, 0);
            AudioController.Instance.StopVoiceAudio();
            AudioController.Instance.LoadAndPlayVoice(TutorialScriptController.Instance.GetCurrentStateAudio(_tutorial, _tutorialState, 0));
            _tutorialState = TutorialState.ExitUpgradeMenu;
            _buttonTobeSelected = "UpgradeBack";
            _textBox.transform.position = new Vector3(600.0f, 380.0f, -48.0f);
        }
        else if (_tutorialState == TutorialState.SelectCost)
        {
            var currentText = 0;
            var currentAudio = 0;
            DestroyArrow();
            DestroyTextBox();
            // Removing before adding keeps MoveNextArea attached only once, even if an earlier
            // wait left it attached. Removing a handler that is not attached does nothing.
            InteractionController.Instance.ScreenTouchBeganEvent -= MoveNextArea;
            InteractionController.Instance.ScreenTouchBeganEvent += MoveNextArea;
            _textBox = Instantiate(_loadedTextBox) as GameObject;
            _textBox.transform.position = new Vector3(500.0f, 340.0f, -48.0f);
            var time = Time.time;
            // While the timed messages play, the expected element is set to
            // "YOUCANTPRESSANYTHING", which matches none of the other names used in this file.
            _buttonTobeSelected = "YOUCANTPRESSANYTHING";
            _moveNext = false;

            _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, currentText);
            AudioController.Instance.StopVoiceAudio();
            AudioController.Instance.LoadAndPlayVoice(TutorialScriptController.Instance.GetCurrentStateAudio(_tutorial, _tutorialState, currentAudio));
            
            currentAudio++; currentText++;
			_arrow = Instantiate(_loadedArrow) as GameObject;
			_arrow.transform.position = new Vector3(250.0f, 200.0f, -48.0f);
            // Ends after 10 seconds of Time.time or on the first touch. Time.time follows the time
            // scale, so if it is 0 here, only a touch ends the wait.
            while (time + 10.0f > Time.time && !_moveNext)
            {
                yield return null;
            }
            InteractionController.Instance.ScreenTouchBeganEvent -= MoveNextArea;
            _moveNext = false;

            // The second message, index 1 for both text and audio, replaces the first in the same
            // text box. The box then moves to (700, 275, -48), above the new arrow at (725, 150,
            // -49).
            _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, currentText);
            AudioController.Instance.StopVoiceAudio();
            AudioController.Instance.LoadAndPlayVoice(TutorialScriptController.Instance.GetCurrentStateAudio(_tutorial, _tutorialState, currentAudio));
            currentAudio++; currentText++;
            _buttonTobeSelected = "BuyButton";
			DestroyArrow();
            _textBox.transform.position = new Vector3(700.0f, 275.0f, -48.0f);
			_arrow = Instantiate(_loadedArrow) as GameObject;
			_arrow.transform.position = new Vector3(725.0f, 150.0f, -49.0f);
	

			_tutorialState = TutorialState.SelectBuy;
		}
        else if (_tutorialState == TutorialState.SelectUpgrade)
        {
            var currentText = 0;
            var currentAudio = 0;
            DestroyArrow();
            DestroyTextBox();
            InteractionController.Instance.ScreenTouchBeganEvent -= MoveNextArea;
            InteractionController.Instance.ScreenTouchBeganEvent += MoveNextArea;
            _textBox = Instantiate(_loadedTextBox) as GameObject;
            _textBox.transform.position = new Vector3(500.0f, 350.0f, -48.0f);
            var time = Time.time;
            _buttonTobeSelected = "YOUCANTPRESSANYTHING";
            _moveNext = false;
            _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, currentText);
            AudioController.Instance.StopVoiceAudio();
            AudioController.Instance.LoadAndPlayVoice(TutorialScriptController.Instance.GetCurrentStateAudio(_tutorial, _tutorialState, currentAudio));
            currentText++; currentAudio++;
            while (time + 10.0f > Time.time && !_moveNext)
            {
                yield return null;
            }
            // The clock is restarted and _moveNext cleared, so the second message gets its own
            // full 10 second window. MoveNextArea stays subscribed across both waits and is
            // removed only after the second.
            time = Time.time;
            _moveNext = false;
            _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, currentText);
            AudioController.Instance.StopVoiceAudio();
            AudioController.Instance.LoadAndPlayVoice(TutorialScriptController.Instance.GetCurrentStateAudio(_tutorial, _tutorialState, currentAudio));
            currentAudio++; currentText++;
            _textBox.transform.position = new Vector3(300.0f, 400.0f, -48.0f);
			_arrow = Instantiate(_loadedArrow) as GameObject;
			_arrow.transform.position = new Vector3(250.0f, 200.0f, -49.0f);
            while (time + 10.0f > Time.time && !_moveNext)
            {
                yield return null;
            }
            InteractionController.Instance.ScreenTouchBeganEvent -= MoveNextArea;
            _moveNext = false;
			DestroyArrow();
            DestroyTextBox();
            // The third message goes with a horizontal arrow turned -90 degrees about z, and the
            // expected element becomes "um_TalentB1".
            _arrow = Instantiate(_loadedArrow) as GameObject;
			_arrow.transform.position = new Vector3(575.0f, 240.0f, -49.0f);
			_arrow.transform.eulerAngles = new Vector3(0.0f, 0.0f, -90.0f);
			_arrow.GetComponent<BoucingArrow>().IsHorizontal = true;
			_textBox = Instantiate(_loadedTextBox) as GameObject;
			_textBox.transform.position = new Vector3(700.0f, 375.0f, -48.0f);
            _buttonTobeSelected = "um_TalentB1";

			_textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, currentText);
			AudioController.Instance.StopVoiceAudio();
			AudioController.Instance.LoadAndPlayVoice(TutorialScriptController.Instance.GetCurrentStateAudio(_tutorial, _tutorialState,currentAudio));
            currentAudio++;
			
			_tutorialState = TutorialState.SelectCost;
            currentText++;
        }
        else if(_tutorialState == TutorialState.SelectGenerator)
        {
            DestroyArrow();
            DestroyTextBox();
            _arrow = Instantiate(_loadedArrow) as GameObject;
            _arrow.transform.position = new Vector3(665f, 160.00f, -5021.0f);
            _textBox = Instantiate(_loadedTextBox) as GameObject;
            _textBox.transform.position = new Vector3(665f, 300.00f, -5020.0f);
            _buttonTobeSelected = "UpgradeButton";
            // Unlike its neighbours, this step neither stops nor starts a voice line; it only sets
            // the text.
            _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, 0);
            _tutorialState = TutorialState.SelectUpgrade;
        }
        else if(_tutorialState == TutorialState.PressAllTab)
        {
            DestroyArrow();
            DestroyTextBox();
            _arrow = Instantiate(_loadedArrow) as GameObject;
            _arrow.transform.position = new Vector3(390f,340.00f,-5021.0f);
            _arrow.transform.eulerAngles = new Vector3(0.0f, 0.0f, -90.0f);
            _arrow.GetComponent<BoucingArrow>().IsHorizontal = true;

            _textBox = Instantiate(_loadedTextBox) as GameObject;
            _textBox.transform.position = new Vector3(630f, 300.00f, -5020.0f);
            _buttonTobeSelected = "GeneratorBox";
            _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, 0);
            AudioController.Instance.StopVoiceAudio();
            AudioController.Instance.LoadAndPlayVoice(TutorialScriptController.Instance.GetCurrentStateAudio(_tutorial, _tutorialState, 0));
            _tutorialState = TutorialState.SelectGenerator;
        }
        else if (_tutorialState == TutorialState.None)
        {
            _arrow = Instantiate(_loadedArrow) as GameObject;
            _arrow.transform.position = new Vector3(180.0f, 350.0f, -35.0f);
            _arrow.transform.eulerAngles = new Vector3(0.0f, 0.0f, -90.0f);
            _arrow.GetComponent<BoucingArrow>().IsHorizontal = true;

            _textBox = Instantiate(_loadedTextBox) as GameObject;
            _textBox.transform.position = new Vector3(440.0f, 350.0f, -35.0f);
            _buttonTobeSelected = "AllTabButton";
            _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, 0);
            AudioController.Instance.StopVoiceAudio();
            AudioController.Instance.LoadAndPlayVoice(TutorialScriptController.Instance.GetCurrentStateAudio(_tutorial, _tutorialState, 0));
            _tutorialState = TutorialState.PressAllTab;
        }

        yield return null;
    }

    #endregion

    #region StartQuickMatch

    /// <summary>
    /// None shows an arrow and a message (SelectQuickMatch). SelectQuickMatch swaps in a message
    /// naming "PlayButton" as the expected element. It sets PressPlay, waits up to 10 seconds or
    /// for a touch, then removes the message. PressPlay removes any visuals and calls
    /// ResetTutorial.
    /// </summary>
    private IEnumerator NextStartQuickMatchState()
    {
        if (_tutorialState == TutorialState.PressPlay)
        {
            DestroyArrow();
            DestroyTextBox();

            ResetTutorial();
        }
        else if (_tutorialState == TutorialState.SelectQuickMatch)
        {
            DestroyArrow();
            DestroyTextBox();

            _textBox = Instantiate(_loadedTextBox) as GameObject;
            _textBox.transform.position = new Vector3(500.0f, 300.0f, -4998.0f);

            _buttonTobeSelected = "PlayButton";

            _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, 0);
            AudioController.Instance.StopVoiceAudio();
            AudioController.Instance.LoadAndPlayVoice(TutorialScriptController.Instance.GetCurrentStateAudio(_tutorial, _tutorialState, 0));
            // The step advances before the wait, so a NextTutorialState call made during the wait
            // already runs the PressPlay branch.
            _tutorialState = TutorialState.PressPlay;

            InteractionController.Instance.ScreenTouchBeganEvent -= MoveNextArea;
            InteractionController.Instance.ScreenTouchBeganEvent += MoveNextArea;

            var time = Time.time;
            _moveNext = false;
            while (time + 10.0f > Time.time && !_moveNext)
            {
                yield return null;
            }
            InteractionController.Instance.ScreenTouchBeganEvent -= MoveNextArea;

            DestroyTextBox();
        }
        else if (_tutorialState == TutorialState.None)
        {
            _arrow = Instantiate(_loadedArrow) as GameObject;
            _arrow.transform.position = new Vector3(500.0f, 150.0f, -35.0f);

            _textBox = Instantiate(_loadedTextBox) as GameObject;
            _textBox.transform.position = new Vector3(500.0f, 300.0f, -35.0f);
            _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, 0);
            AudioController.Instance.StopVoiceAudio();
            AudioController.Instance.LoadAndPlayVoice(TutorialScriptController.Instance.GetCurrentStateAudio(_tutorial, _tutorialState, 0));
            _tutorialState = TutorialState.SelectQuickMatch;
        }

        yield return null;
    }

    #endregion

    #region QuickMatch

    /// <summary>
    /// None waits for the spawner and HUD, freezes hero, camera and HUD, and shows three messages
    /// (SpawnEnemy). SpawnEnemy shows a message and an arrow with its text hidden (WaitForSpawn).
    /// WaitForSpawn waits 5 seconds, stops time, starts the AI build routine and shows a hand and a
    /// long arrow (PanCamera). PanCamera shows two messages and a reversed long arrow
    /// (PanCameraBack). PanCameraBack restores HUD, hero, camera and time (GameOver). GameOver
    /// shows a last message, waits, and ends the tutorial.
    /// </summary>
    private IEnumerator NextQuickMatchState()
    {
        if (_tutorialState == TutorialState.GameOver)
        {
            DestroyArrow();
            DestroyTextBox();

            _textBox = Instantiate(_loadedTextBox) as GameObject;
            // Placed relative to the multiplayer camera's current position. For a camera at (0, 0,
            // -10), the box lands at (700, 535, 0) and the arrow below it at (700, 390, 0).
            _textBox.transform.position = MultiplayerCamera.Instance.gameObject.transform.position + new Vector3(700.0f, 535.0f, 10.0f);
            _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, 0);

            _arrow = Instantiate(_loadedArrow) as GameObject;
            _arrow.transform.position = MultiplayerCamera.Instance.gameObject.transform.position + new Vector3(700.0f, 390.0f, 10.0f);

            InteractionController.Instance.ScreenTouchBeganEvent -= MoveNextArea;
            InteractionController.Instance.ScreenTouchBeganEvent += MoveNextArea;

            var time = Time.time;
            _moveNext = false;
            // A shorter window than the other waits: 8 seconds of Time.time or a touch.
            while (time + 8.0f > Time.time && !_moveNext)
            {
                yield return null;
            }
            InteractionController.Instance.ScreenTouchBeganEvent -= MoveNextArea;

            ResetTutorial();
            DestroyArrow();
            DestroyTextBox();
        }
        else if (_tutorialState == TutorialState.PanCameraBack && !_hasBeenCalled)
        {
            _hasBeenCalled = true;
            // Undoes what the earlier steps set up. The long arrow is destroyed, and the HUD,
            // local hero and multiplayer camera are enabled again. Time is resumed through
            // ResetTimeScale, and the spawner leaves tutorial mode.
            DestroyArrow();
            DestroyTextBox();
            Destroy(_longArrow);

            GameHUDMenuController.Instance.Enable(true);
            MultiplayerHeroManager.LocalHero.SetHeroActive(true);
            MultiplayerCamera.Instance.Enable(true);
            GameOptions.Instance.ResetTimeScale(true);

            _hasBeenCalled = false;
            MultiplayerSpawner.Instance.InMultiplayerTutorial = false;
            _tutorialState = TutorialState.GameOver;
        }
        else if (_tutorialState == TutorialState.PanCamera && !_hasBeenCalled)
        {
            // Shows two messages. Index 0 comes first, with a touch-or-10-second wait. Index 1
            // follows in a new box at (-400, 300, -35), with a hand that starts from the left and
            // a long arrow shifted 900 units left and turned 180 degrees about y.
            var currentText = 0;
            var currentAudio = 0;
            _hasBeenCalled = true;
            DestroyArrow();
            DestroyTextBox();
            Destroy(_longArrow);

            _textBox = Instantiate(_loadedTextBox) as GameObject;
            _textBox.transform.position = new Vector3(-350.0f, 300.0f, -35.0f);
           
            _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, currentText);
            AudioController.Instance.StopVoiceAudio();
            AudioController.Instance.LoadAndPlayVoice(TutorialScriptController.Instance.GetCurrentStateAudio(_tutorial, _tutorialState, currentAudio));
            currentAudio++; currentText++;
            InteractionController.Instance.ScreenTouchBeganEvent -= MoveNextArea;
            InteractionController.Instance.ScreenTouchBeganEvent += MoveNextArea;

            var time = Time.time;
            _moveNext = false;

            while (time + 10.0f > Time.time && !_moveNext)
            {
                yield return null;
            }
            InteractionController.Instance.ScreenTouchBeganEvent -= MoveNextArea;


            DestroyTextBox();
            _textBox = Instantiate(_loadedTextBox) as GameObject;
            _textBox.transform.position = new Vector3(-400.0f, 300.0f, -35.0f);
            _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, currentText);
            AudioController.Instance.StopVoiceAudio();
            AudioController.Instance.LoadAndPlayVoice(TutorialScriptController.Instance.GetCurrentStateAudio(_tutorial, _tutorialState, currentAudio));
            currentAudio++; currentText++;
            // The hand comes from the "TutorialHand" resource rather than the loaded arrow. Its
            // BoucingArrow component is set horizontal and to start on the left.
            _arrow = Instantiate(Resources.Load("TutorialHand")) as GameObject;
            _arrow.transform.position = new Vector3(-50.0f, 300.0f, -35.0f);
            _arrow.GetComponent<BoucingArrow>().IsHorizontal = true;
            _arrow.GetComponent<BoucingArrow>()._startLeft = true;
            _longArrow = Instantiate(Resources.Load("TutorialLongArrow")) as GameObject;
            // The shift applies to the prefab's own spawn position. Setting Transform.parent keeps
            // that world position, and from then on the arrow moves with the main camera.
            _longArrow.transform.position -= new Vector3(900.0f, 0.0f, 0.0f);
            _longArrow.transform.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
            _longArrow.transform.parent = CameraManager.MainCamera.transform;

            _hasBeenCalled = false;

            _tutorialState = TutorialState.PanCameraBack;
        }
        else if (_tutorialState == TutorialState.WaitForSpawn)
        {
            // A scaled 5 second wait, after which time is stopped again. TutorialBuildState is
            // started as its own coroutine and is not awaited.
            yield return new WaitForSeconds(5.0f);

            DestroyArrow();
            DestroyTextBox();
            Time.timeScale = 0.0f;
            StartCoroutine(AIPlayerController.Instance.TutorialBuildState());

            _textBox = Instantiate(_loadedTextBox) as GameObject;
            _textBox.transform.position = new Vector3(500.0f, 300.0f, -35.0f);

            _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, 0);
            AudioController.Instance.StopVoiceAudio();
            AudioController.Instance.LoadAndPlayVoice(TutorialScriptController.Instance.GetCurrentStateAudio(_tutorial, _tutorialState, 0));

            _arrow = Instantiate(Resources.Load("TutorialHand")) as GameObject;
            _arrow.transform.position = new Vector3(150.0f, 300.0f, -35.0f);
            _arrow.GetComponent<BoucingArrow>().IsHorizontal = true;

            _longArrow = Instantiate(Resources.Load("TutorialLongArrow")) as GameObject;
            // Parented to the main camera so the long arrow follows it once the multiplayer camera
            // is enabled below.
            _longArrow.transform.parent = CameraManager.MainCamera.transform;

            MultiplayerCamera.Instance.Enable(true);

            _tutorialState = TutorialState.PanCamera;
        }
        else if (_tutorialState == TutorialState.SpawnEnemy)
        {
            // The HUD is hidden for this message and stays hidden until PanCameraBack enables it.
            GameHUDMenuController.Instance.Enable(false);
            DestroyArrow();
            DestroyTextBox();

            _textBox = Instantiate(_loadedTextBox) as GameObject;
            _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, 0);
            AudioController.Instance.StopVoiceAudio();
            AudioController.Instance.LoadAndPlayVoice(TutorialScriptController.Instance.GetCurrentStateAudio(_tutorial, _tutorialState, 0));
            _textBox.transform.position = new Vector3(890.0f, 265.0f, -35.0f);

            _arrow = Instantiate(_loadedArrow) as GameObject;
            _arrow.transform.position = new Vector3(1000.0f, 125.0f, -35.0f);
            _arrow.GetComponent<BoucingArrow>().DontShowText = true;

            _tutorialState = TutorialState.WaitForSpawn;
        }
        else if (_tutorialState == TutorialState.None)
        {
            var currentText = 0;
            var currentAudio = 0;
            // Polls each frame until the multiplayer spawner exists, and later the HUD. QuickMatch
            // sets _needToSetHero, so NextTutorialState has already waited for the HUD's hero
            // before reaching here.
            while (MultiplayerSpawner.Instance == null)
            {
                yield return null;
            }

            // Stays true until PanCameraBack clears it.
            MultiplayerSpawner.Instance.InMultiplayerTutorial = true;
            MultiplayerCamera.Instance.Enable(false);

            while (GameHUDMenuController.Instance == null)
            {
                yield return null;
            }

            GameHUDMenuController.Instance.Enable(false);
            MultiplayerHeroManager.LocalHero.SetHeroActive(false);
            DestroyArrow();
            DestroyTextBox();

            _textBox = Instantiate(_loadedTextBox) as GameObject;
            _textBox.transform.position = new Vector3(500.0f, 300.0f, -35.0f);
            _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, currentText);
            AudioController.Instance.StopVoiceAudio();
            AudioController.Instance.LoadAndPlayVoice(TutorialScriptController.Instance.GetCurrentStateAudio(_tutorial, _tutorialState, currentAudio));
            // The three messages pair up as follows: text 0 with audio 0, text 1 with no new voice
            // line, and text 2 with audio 1. Each waits for a touch or 10 seconds, and
            // MoveNextArea stays subscribed across both waits.
            currentText++; currentAudio++;
            InteractionController.Instance.ScreenTouchBeganEvent -= MoveNextArea;
            InteractionController.Instance.ScreenTouchBeganEvent += MoveNextArea;

            var time = Time.time;
            _moveNext = false;
            while (time + 10.0f > Time.time && !_moveNext)
            {
                yield return null;
            }
            _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, currentText);
            currentText++;
            time = Time.time;
            _moveNext = false;
            while (time + 10.0f > Time.time && !_moveNext)
            {
                yield return null;
            }
            
            InteractionController.Instance.ScreenTouchBeganEvent -= MoveNextArea;
            _textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, currentText);
            AudioController.Instance.StopVoiceAudio();
            AudioController.Instance.LoadAndPlayVoice(TutorialScriptController.Instance.GetCurrentStateAudio(_tutorial, _tutorialState, currentAudio));
            currentText++; currentAudio++;
            _textBox.transform.position = new Vector3(915.0f, 265.0f, -35.0f);
            _arrow = Instantiate(_loadedArrow) as GameObject;
            _arrow.transform.position = new Vector3(915.0f, 125.0f, -35.0f);
            // The HUD comes back for the SpawnEnemy step, and the stored enemy is cleared.
            GameHUDMenuController.Instance.Enable(true);
            _spawnedHuggable = null;
            _tutorialState = TutorialState.SpawnEnemy;
        }

        yield return null;
    }

    #endregion

    #region Grenade

    /// <summary>
    /// None checks the save data and either starts (HUD hidden, hero off, WaitForSpawn) or ends at
    /// once. WaitForSpawn spawns three enemies, waits, stops time and shows a drag-and-drop hint
    /// with a "Drag" label (DragGrenade). DragGrenade swaps the hint for a label where the arrow
    /// stood (DropGrenade). DropGrenade removes everything, switches the hero on and resumes time.
    /// This coroutine has no trailing yield, so a branch without a yield finishes in the same
    /// frame.
    /// </summary>
    private IEnumerator NextGrenadeState()
    {
        if(_tutorialState == TutorialState.DropGrenade)
        {
	        DestroyTextBox();
	        DestroyArrow();
            Destroy(_textObject);
	        ResetTutorial();
            // ResetTutorial does not touch _hero, which the hero wait filled because Grenade sets
            // _needToSetHero.
            _hero.SetHeroActive(true);
            GameOptions.Instance.ResetTimeScale(true);
	   
        }
        else if (_tutorialState == TutorialState.DragGrenade)
        {
            // Destroy takes effect only at the end of the frame, so _arrow's transform is still
            // readable below, even though the arrow was just scheduled for removal.
            DestroyArrow();
            Destroy(_textObject);

            // The new label's text is not set in this branch, so it shows whatever the prefab
            // holds.
            _textObject = Instantiate(Resources.Load("TextMeshesPrefab")) as GameObject;
            // The label is placed where the drag-and-drop arrow was; the old label
            // is destroyed first so that only one exists.
            _textObject.transform.position = _arrow.transform.TransformPoint(new Vector3(0.0f, 100.0f, -1.0f));

            _tutorialState = TutorialState.DropGrenade;
		}
		else if(_tutorialState == TutorialState.WaitForSpawn)
		{
			yield return new WaitForSeconds(.5f);
            // Three enemies from the "RedHuggable" and "PinkHuggable" resources, each passed its
            // own second argument as shown, half a second after the step starts.
            EnemySpawner.Instance.Spawn(Resources.Load("RedHuggable") as GameObject, 2);
            EnemySpawner.Instance.Spawn(Resources.Load("PinkHuggable") as GameObject, 3);
            EnemySpawner.Instance.Spawn(Resources.Load("RedHuggable") as GameObject, 4);

            yield return new WaitForSeconds(5.0f);
            Time.timeScale = 0.0f;
            GameHUDMenuController.Instance.Enable(true);
			_textBox = Instantiate(_loadedTextBox) as GameObject;
			_textBox.GetComponentInChildren<WrappedTextMesh>().Text = TutorialScriptController.Instance.GetCurrentStateText(_tutorial, _tutorialState, 0);
		    _textBox.transform.position = new Vector3(450f, 320f, -35.0f);
			AudioController.Instance.StopVoiceAudio();
			AudioController.Instance.LoadAndPlayVoice(TutorialScriptController.Instance.GetCurrentStateAudio(_tutorial, _tutorialState, 0));
			_arrow = Instantiate(Resources.Load("TutorialDragAndDrop")) as GameObject;
            _textObject = Instantiate(Resources.Load("TextMeshesPrefab")) as GameObject;
            // The first label is a child of the drag arrow at local offset (-40, 80, -1), so it
            // moves with the arrow. Every TextMesh under it is set to "Drag".
            _textObject.transform.parent = _arrow.transform;
            _textObject.transform.localPosition = new Vector3(-40.0f, 80.0f, -1.0f);

		    foreach(TextMesh text in _textObject.GetComponentsInChildren<TextMesh>())
		    {
		        text.text = "Drag";
		    }

            _tutorialState = TutorialState.DragGrenade;
		}
		else if(_tutorialState == TutorialState.None)
		{
		    // Starts only if DataManager reports the grenade tutorial as not done and more than
		    // zero grenade consumables. Otherwise ResetTutorial ends it at once.
		    if (!DataManager.Instance.GrenadeTutorialDone && DataManager.Instance.ConsumableGrenade > 0)
		    {
		        GameHUDMenuController.Instance.Enable(false);
		        _hero.SetHeroActive(false);
                _tutorialState = TutorialState.WaitForSpawn;
		    }
		    else
		    {
		        ResetTutorial();
		    }
		    
		}
    }

    #endregion

    /// <summary>
    /// Function to set the current tutorial, as well as, the tutorial state.
    /// </summary>
    /// <param name="tutorial"></param>
    public void SetTutorial(Tutorial tutorial)
    {
        // The prefabs are reloaded from Resources on every call, even for a tutorial value that
        // has no case below.
        _loadedArrow = Resources.Load("TutorialArrow") as GameObject;
        _loadedTextBox = Resources.Load("TutorialTextBox") as GameObject;

        // Every case sets its own tutorial value and the step to None, and they differ only in
        // _needToSetHero. It is true for Oliver, Generator, QuickMatch, Graham, Riggs and Grenade,
        // and false for Consumable, Upgrade and StartQuickMatch. A value without a case, such as
        // AttackTower, leaves the tutorial and step unchanged.
        switch (tutorial)
        {
            case Tutorial.Oliver:
                _tutorial = Tutorial.Oliver;
                _tutorialState = TutorialState.None;
                _needToSetHero = true;
                break;
            case Tutorial.Generator:
                _tutorial = Tutorial.Generator;
                _tutorialState = TutorialState.None;
                _needToSetHero = true;
                break;
            case Tutorial.Consumable:
                _tutorial = Tutorial.Consumable;
                _tutorialState = TutorialState.None;
                _needToSetHero = false;
                break;
            case Tutorial.Upgrade:
                _tutorial = Tutorial.Upgrade;
                _tutorialState = TutorialState.None;
                _needToSetHero = false;
                break;
            case Tutorial.StartQuickMatch:
                _tutorial = Tutorial.StartQuickMatch;
                _tutorialState = TutorialState.None;
                _needToSetHero = false;
                break;
            case Tutorial.QuickMatch:
                _tutorial = Tutorial.QuickMatch;
                _tutorialState = TutorialState.None;
                _needToSetHero = true;
                break;
            case Tutorial.Graham:
                _tutorial = Tutorial.Graham;
                _tutorialState = TutorialState.None;
                _needToSetHero = true;
                break;
            case Tutorial.Riggs:
                _tutorial = Tutorial.Riggs;
                _tutorialState = TutorialState.None;
                _needToSetHero = true;
                break;
            case Tutorial.Grenade:
                _tutorial = Tutorial.Grenade;
                _tutorialState = TutorialState.None;
                _needToSetHero = true;
                break;
        }
    }

    /// <summary>
    /// Function to destroy current arrow
    /// </summary>
    public void DestroyArrow()
    {
        // Destroy takes effect at the end of the frame, and the field is not cleared. Afterwards
        // Unity's overloaded == makes the destroyed object compare equal to null, so repeat calls
        // skip it.
        if (_arrow != null)
        {
            Destroy(_arrow.gameObject);
        }
    }

    /// <summary>
    /// Function to destroy current Text Box.
    /// </summary>
    public void DestroyTextBox()
    {
        if (_textBox != null)
        {
            // Follows the same pattern as DestroyArrow: the field keeps its reference and compares
            // equal to null once the deferred destroy completes.
            Destroy(_textBox.gameObject);
        }
    }


    //For the screen moving for instructions if you have 2 or more
    public void MoveNextArea(InteractionController.ICTouch touch)
    {
        // The touch data is ignored. Any touch that begins while this handler is subscribed ends
        // the current timed wait.
        _moveNext = true;
    }

    //Will be used for the level 1 grenades
    public void ScreenTouched(InteractionController.ICTouch touch)
    {
        // Subscribed only during the Riggs countdown. A touch that begins lets the countdown run.
        _screenTouched = true;
    }

    //Will be used for lvl 1 grenades
    public void ScreenReleased(InteractionController.ICTouch touch)
    {
        // A touch that ends restarts the Riggs countdown on its next frame.
        _screenReleased = true;
    }
}
