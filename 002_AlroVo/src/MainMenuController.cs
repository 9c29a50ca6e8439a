/*
 * Drives the main menu: once saved data is loaded it runs the name-select and daily-reward popups,
 * then plays the intro animations at triple game speed. It routes button releases to the campaign,
 * multiplayer, options and other screens. Update polls the login state into ConnectedToSN, whose
 * setter reveals the network buttons only after the intro has set _menuFinished. Leaving for the
 * campaign or multiplayer first plays the intro animations backwards through ReverseAnimationsExit
 * and then calls the chosen exit action. The password prompt handlers subscribe and unsubscribe as
 * a pair on static Android prompt events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using SkyVuEngine.Core.Enums;
using SkyVu.Common.Enums;

public class MainMenuController : IButtonListener
{
	/// <summary>
	/// Played one at a time with _timeBetweenAnimations between them on the way in, and in reverse
	/// order on the way out.
	/// </summary>
	[SerializeField]
	private List<Animation> _animations;
	
	/// <summary>
	/// Measured in scaled time, so at the timeScale of 3 used during the intro the default 0.5
	/// waits about 0.17 real seconds.
	/// </summary>
	[SerializeField]
	private float _timeBetweenAnimations = 0.5f;
	
	/// <summary>
	/// Played all together once the first group has finished, and rewound first when exiting.
	/// </summary>
	[SerializeField]
	private List<Animation> _animationsTwo;
	
	/// <summary>
	/// Played by OnSNConnect when a login is first seen after the intro.
	/// </summary>
	[SerializeField]
    private List<Animation> _animationsSN;
	
	/// <summary>
	/// Enabled only once LevelProgress[1] is above zero.
	/// </summary>
	[SerializeField]
	private List<Renderer> _winBonusRenderers;
	
	/// <summary>
	/// Each shows the same multiplier text chosen in SetupMultiplayerBonus.
	/// </summary>
	[SerializeField]
	private List<TextMesh> _winBonusText;
	
	/// <summary>
	/// Hidden on logout and shown only at the end of OnSNConnect.
	/// </summary>
	[SerializeField]
	private List<GameObject> _snButtons;
	
	/// <summary>
	/// Set when an exit starts and never cleared, so later button releases on this menu are
	/// ignored.
	/// </summary>
	private bool _isAnimatingOut = false;
	
	/// <summary>
	/// Set partway through PlayAnimations; OnSNConnect waits on it so the network animations never
	/// overlap the intro.
	/// </summary>
	private bool _menuFinished = false;
	private bool _connectedToSN = false;
	/// <summary>
	/// Assigned every frame from Update; the setter acts only when the value changes, so the
	/// coroutine starts once per login and not every frame.
	/// </summary>
	public bool ConnectedToSN
	{
		get
		{
			return _connectedToSN;
		}
		set
		{
			if(_connectedToSN != value)
			{
				if (value) 
				{
					StartCoroutine (OnSNConnect ());
				}
				else 
				{
					foreach (GameObject button in _snButtons) 
					{
						button.SetActive (value);
					}
				}
			}
			_connectedToSN = value;
		}
	}
	
	/// <summary>
	/// Polls every 0.1 s until the intro is done, then plays the side animations at triple speed.
	/// The 0.6 s wait lasts about 0.2 real seconds before the buttons appear and timeScale returns
	/// to 1.
	/// </summary>
	private IEnumerator OnSNConnect()
  {
    while (!_menuFinished) 
    {
      yield return new WaitForSeconds (0.1f);
    }

    AudioController.Instance.LoadSound ("sfx_intro_side");
    Time.timeScale = 3;
    foreach (Animation anim in _animationsSN) 
    {
      anim.Play ();
    }
    AudioController.Instance.PlayCachedSound ("sfx_intro_side");
    yield return new WaitForSeconds (0.6f);
    foreach (GameObject button in _snButtons) 
    {
      button.SetActive (true);
    }
    Time.timeScale = 1;
  }
	
	// Use this for initialization
	void Start () 
  {
    // Both singletons are null-checked here because this menu can be the first scene or be reached
    // from a game.
    if (LoadingMenuController.Instance != null) 
    {
      LoadingMenuController.Instance.Disable ();
    }
    if (AudioController.Instance != null) 
    {
      AudioController.Instance.ThemeLoadAndPlay ("MainMenuMusic");
    }
    // Clears all invite state so a new match from this menu starts as a plain match.
    FortressGameManager.Instance.GameState = GameState.MainMenu;
    FortressGameManager.Instance.IsMultiplayerAIMatch = false;
    
    // Started by name rather than by enumerator.
    StartCoroutine ("PlayAnimations");


    FortressGameManager.Instance.IsInviteMatch = false;
    FortressGameManager.Instance.IsInvitedToMatch = false;
    FortressGameManager.Instance.InvitedGamerTag = null;
    FortressGameManager.Instance.InviterGamerTag = null;

    FriendObserver.Instance.ShouldUpdate = true;
  }
	
	void Update()
	{
		ConnectedToSN = LoginManager.Instance.IsLoggedIn;
	}
	
	/// <summary>
	/// Shows the multiplayer win bonus only once LevelProgress[1] is above zero. The first win of a
	/// day earns the daily award, so the text shows DailyMultiplayerPremiumAward while DayOfLastWin
	/// is before Today and RepeatMultiplayerPremiumAward afterwards.
	/// </summary>
	private void SetupMultiplayerBonus()
	{
    bool active = true;
    if (DataManager.Instance.LevelProgress[1] <= 0) 
    {
      active = false;
    }
    else
    {
      foreach (TextMesh text in _winBonusText) 
      {
        if (DataManager.Instance.DayOfLastWin < DataManager.Instance.Today) 
        {
          text.text = "x" + DataManager.Instance.DailyMultiplayerPremiumAward;
        }
        else
        {
          text.text = "x" + DataManager.Instance.RepeatMultiplayerPremiumAward;
        }
      }
    }
    foreach (Renderer winBonusRenderer in _winBonusRenderers) 
    {
      winBonusRenderer.enabled = active;
    }
    
	}
	
	/// <summary>
	/// Runs only when no name has been chosen, polling every 0.2 s until the name menu is destroyed
	/// so the intro waits for it.
	/// </summary>
	private IEnumerator NameSelectRoutine()
  {
    if (DataManager.Instance.UserSelectedName == string.Empty) 
    {
      GameObject nameSelectMenu = Instantiate (Resources.Load ("NameSelectMenu")) as GameObject;
      while (nameSelectMenu.gameObject != null) 
      {
        yield return new WaitForSeconds (0.2f);
      }
    }
  }
	
	/// <summary>
	/// Runs at most once per day and only when logged in, because LastDayPlayed is set to Today at
	/// the end. The streak counter DayPlayed survives only a gap of exactly one day: LastDayPlayed
	/// 10 and Today 11 keep it, Today 13 resets it to 0. It then grows by one per day up to 3.
	/// </summary>
	private IEnumerator DailyRewardRoutine()
	{
		if (DataManager.Instance.Today > DataManager.Instance.LastDayPlayed && LoginManager.Instance.IsLoggedIn) 
		{
			Dictionary<string, string> log = new Dictionary<string, string>();
			
			int diff = DataManager.Instance.Today - DataManager.Instance.LastDayPlayed;
			log.Add("days since last play", diff.ToString());
			log.Add("daily reset to start", (diff != 1).ToString());

			if (diff != 1) 
			{
				DataManager.Instance.DayPlayed = 0;
			}
			
			GameObject dailyRewardPrefab = Resources.Load ("DailyRewardMenu") as GameObject;
			if (dailyRewardPrefab != null) 
			{
				// Waits a frame before spawning the reward menu.
				yield return new WaitForEndOfFrame ();
        GameObject dailyRewardMenu = Instantiate(dailyRewardPrefab) as GameObject;
				DailyRewardController dailyRewardComponent = dailyRewardMenu.GetComponent<DailyRewardController> ();
				if (dailyRewardComponent != null) 
				{
					dailyRewardComponent.StartDailyReward ();
					
					// Blocks until the reward menu destroys itself, so the streak is raised only
					// after the player has seen the reward.
					while (dailyRewardMenu != null) 
					{
						yield return new WaitForSeconds (0.2f);
					}
					
					if (DataManager.Instance.DayPlayed < 3) 
					{
						DataManager.Instance.DayPlayed++;
					}
				}
			}
			
			

			log.Add("days played", DataManager.Instance.DayPlayed.ToString());
			FlurryLoggingManager.Instance.LogEvent("Daily Reward Check", log);

			// Saved both locally and to the user's server data so the reward is not offered again
			// today on either side.
			DataManager.Instance.LastDayPlayed = DataManager.Instance.Today;
			DataManager.Instance.SaveDataLocally();
			LoginManager.Instance.SaveUserCustomData ();
		}

	}
	
	/// <summary>
	/// Sequences the whole menu entry; the popups run one after another before any animation
	/// starts.
	/// </summary>
	private IEnumerator PlayAnimations()
  {
    while (DataManager.Instance == null || !DataManager.Instance.HasLoaded) 
    {
      yield return null;
    }

    //preload sounds to avoid lag mid animations
    AudioController.Instance.LoadSound("sfx_intro_falling");
    AudioController.Instance.LoadSound("sfx_intro_side");
    AudioController.Instance.LoadSound("sfx_menu_clouds");
    AudioController.Instance.LoadSound("sfx_intro_exit");
    AudioController.Instance.LoadSound("sfx_menu_press");
    SetupMultiplayerBonus ();
    yield return StartCoroutine(NameSelectRoutine());
    yield return StartCoroutine(DailyRewardRoutine());
    // Adds an extra second only right after app launch, when realtimeSinceStartup is still under
    // 5.
    if (Time.realtimeSinceStartup < 5)
    {
      yield return new WaitForSeconds(1f);
    }
    yield return null;
    // Triple speed also shortens every WaitForSeconds below to a third of its real time, until
    // timeScale is set back to 1 at the end.
    Time.timeScale = 3;
    yield return null;
    Time.timeScale = 3;
    foreach (Animation anim in _animations) 
    {
      Time.timeScale = 3;
      yield return new WaitForSeconds (_timeBetweenAnimations);
      AudioController.Instance.PlayCachedSound("sfx_intro_falling");
      Time.timeScale = 3;
      anim.Play ();
    }
    Time.timeScale = 3;
    yield return new WaitForSeconds (0.3f);
    // Lets a pending OnSNConnect start now that the first animation group has finished.
    _menuFinished = true;

    Time.timeScale = 3;
    foreach (Animation anim in _animationsTwo) 
    {
      anim.Play ();
    }

    AudioController.Instance.PlayCachedSound("sfx_intro_side");
    yield return new WaitForSeconds (0.6f);

    FortressGameManager.Instance.CacheAndShowInterstitial("MainMenu");

    Time.timeScale = 1;
  }
	
	
	/// <summary>
	/// Rewinds each animation by moving it to its end and setting speed -1, so Play runs it
	/// backwards. _animations is reversed so the last one to drop in leaves first, then reversed
	/// back to keep the entry order. timeScale stays at 3 here; the exit action is called last, so
	/// screen changes happen only after the menu has cleared.
	/// </summary>
	private IEnumerator ReverseAnimationsExit(System.Action exitMethod)
  {
    _isAnimatingOut = true;
    Time.timeScale = 3;
    foreach (Animation anim in _animationsTwo) 
    {
		anim[anim.clip.name].time = anim[anim.clip.name].length;
		anim[anim.clip.name].speed = -1;
		anim.Play();
    }
    AudioController.Instance.PlayCachedSound ("sfx_intro_exit");
    yield return new WaitForSeconds (0.3f);

    _animations.Reverse ();
    foreach (Animation anim in _animations) 
    {
		anim[anim.clip.name].time = anim[anim.clip.name].length;
		anim[anim.clip.name].speed = -1;
		anim.Play();
		yield return new WaitForSeconds (_timeBetweenAnimations);
    }
    yield return new WaitForSeconds (0.3f);
    _animations.Reverse ();

    if (exitMethod != null) 
    {
      exitMethod.Invoke ();
    }
  }
	
	
	/// <summary>
	/// Closes the cloud animations over the screen, spawns the world map under this menu's parent
	/// while it is covered, then plays the clouds backwards to reveal it. This menu is destroyed at
	/// once and the clouds two seconds later, at the normal speed restored by setting timeScale to
	/// 1.
	/// </summary>
	private IEnumerator CampaignCloudsRoutine()
  {
    GameObject leftClouds = Instantiate (Resources.Load ("CloudsLeft") as GameObject) as GameObject;
    GameObject rightClouds = Instantiate (Resources.Load ("CloudsRight") as GameObject) as GameObject;
    yield return new WaitForSeconds (0.1f);
    Time.timeScale = 1;
    leftClouds.animation.Play ();
    rightClouds.animation.Play ();
    AudioController.Instance.PlayCachedSound ("sfx_menu_clouds");
    yield return new WaitForSeconds (0.8f);

    GameObject campaignMenu = Instantiate (Resources.Load ("WorldMapMenu") as GameObject) as GameObject;
    campaignMenu.transform.parent = transform.parent;
    campaignMenu.transform.localPosition = Vector3.zero;
    yield return new WaitForSeconds (0.25f);


    leftClouds.animation[leftClouds.animation.clip.name].time = leftClouds.animation[leftClouds.animation.clip.name].length;
    leftClouds.animation[leftClouds.animation.clip.name].speed = -1;
	leftClouds.animation.Play();
    rightClouds.animation[rightClouds.animation.clip.name].time = rightClouds.animation[rightClouds.animation.clip.name].length;
    rightClouds.animation[rightClouds.animation.clip.name].speed = -1;
	rightClouds.animation.Play();
    Destroy (gameObject);
    Destroy (leftClouds, 2);
    Destroy (rightClouds, 2);
  }
	
	/// <summary>
	/// Presses are ignored; all actions run on release.
	/// </summary>
	public override void ButtonPressed (GUIButton button)
	{
		
	}

  /// <summary>
  /// A player with no progress on the first level skips the world map and is sent straight into the
  /// current level behind the loading screen; anyone else gets the cloud transition to the world
  /// map.
  /// </summary>
  private void StartCampaign()
  {
    FortressGameManager.Instance.CurrentGameMode = GameMode.Campaign;
    FortressGameManager.Instance.CurrentGameType = GameType.Campaign;

    if (DataManager.Instance.LevelProgress [0] == 0) 
    {
      if (MatchMaking.Instance != null) 
      {
        MatchMaking.Instance.SinglePlayerStarted ();
      }
      FriendObserver.Instance.ShouldUpdate = false;

      LoadingMenuController.Instance.Enable ();
      CampaignManager.Instance.LoadAndStartCurrentLevel (true, false);
    }
    else 
    {
      StartCoroutine (CampaignCloudsRoutine ());
    }

  }
	
	/// <summary>
	/// Buttons are matched by substring of their name, tested in this order, so only the first
	/// matching branch runs. For example, any name containing "Help" opens the help link.
	/// </summary>
	public override void ButtonUnpressed (GUIButton button)
	{
		if (!_isAnimatingOut)
		{
            Dictionary<string, string> log = new Dictionary<string, string>();

            log.Add("menu name", "Main Menu");
            log.Add("button name", button.name);
            FlurryLoggingManager.Instance.LogEvent("ButtonPress", log);
			
			if (button.name.Contains ("CampaignButton"))
			{
        StartCoroutine(ReverseAnimationsExit(this.StartCampaign));
			}
      else if (button.name.Contains("MultiplayerButton"))
      {
        // Connecting is accepted too, so the multiplayer scene can open while the connection is
        // still being set up.
        if (PhotonNetwork.connectionState == ConnectionState.Connected || PhotonNetwork.connectionState == ConnectionState.Connecting)
        {
          StartCoroutine(ReverseAnimationsExit(LoadMultiplayerMenu));       
        }
        else
        {
          GameObject errorPopup = Instantiate(Resources.Load("MatchMakingErrorPopup")) as GameObject;
          errorPopup.transform.parent = transform;
          errorPopup.transform.localPosition = new Vector3(0, 0, -4);
          MatchMakingErrorPopupMenu matchErrorComponent = errorPopup.GetComponent<MatchMakingErrorPopupMenu>();
          matchErrorComponent.ErrorMessage = "Error: not connected to servers.\nPlease try again later.";
          matchErrorComponent.DisplayTime = 2;
        }
      }
      else if (button.name.Contains("OptionsButton"))
      {
        FortressGameManager.Instance.GameState = GameState.MainMenu;
        GameObject optionsMenu = Instantiate(Resources.Load("OptionsMenu")) as GameObject;
        optionsMenu.transform.parent = transform.parent;
        optionsMenu.transform.localPosition = new Vector3(0, 0, -2);
      }
      else if (button.name.Contains("Help"))
      {
        Application.OpenURL (DataManager.Instance.HelpLink);
      }
      else if (button.name.Contains("MoreGamesButton"))
      {
			  Application.OpenURL (DataManager.Instance.BBRLinkAndroid);
      }
			else if (button.name.Contains("StoreButton"))
      {
			  Application.OpenURL ("http://shop.example/store");
      }
      else if (button.name.Contains("AlmanacBookButton"))
      {
        GameObject almanacMenu = Instantiate(Resources.Load("GameAlmanacMenu")) as GameObject;
        almanacMenu.transform.parent = transform;
        almanacMenu.transform.localPosition = new Vector3(0, 0, -2);
      }
			else if (button.name.Contains ("SNButton")) 
			{
				SkyVuNetworkButton();
			}
      else if (button.name.Contains("ShopScreenButton"))
      {
        GameObject shopMenu = Instantiate(Resources.Load("PreGameTowerMenu")) as GameObject;
        shopMenu.transform.parent = transform.parent;
        shopMenu.transform.localPosition = new Vector3(0, 0, -3);
        shopMenu.GetComponent<PreGameMenuController>().TransmogrifyIntoShopMenu();
      }
		}

	}
	
	/// <summary>
	/// If the stored user's catalog equals this device's unique identifier, the player is asked to
	/// set a password before the network menu opens; otherwise the menu opens directly. Both prompt
	/// events are subscribed together so whichever one fires can remove both.
	/// </summary>
	private void SkyVuNetworkButton()
	{
		UserEntity currentUser = DataManager.Instance.LoadUserInfo ();
		
		if (currentUser.Catalog == SystemInfo.deviceUniqueIdentifier) 
		{
			EtceteraAndroid.showAlertPromptWithTwoFields("Set Your Password", "", "", "password", "", "Re-enter password", "Okay", "Cancel");
        	EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent += PasswordChangePrompt;
        	EtceteraAndroidManager.twoFieldPromptCancelledEvent += PasswordChangePromptCancelled;
		}
		else 
		{
			GameObject netMenu = Instantiate(Resources.Load("SkyVuNetworkMainMenu")) as GameObject;
			netMenu.transform.parent = transform.parent;
			netMenu.transform.localPosition = new Vector3(0, 0, -1);
		}
	}
	
	/// <summary>
	/// Removes both handlers first so one prompt produces one callback, then re-adds them whenever
	/// it shows an error prompt again. The match check runs before the length check, and the
	/// network menu opens right after the change request is sent, without waiting for the reply.
	/// </summary>
	private void PasswordChangePrompt(string arg1, string arg2)
	{
		bool success = false;
		EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent -= PasswordChangePrompt;
		EtceteraAndroidManager.twoFieldPromptCancelledEvent -= PasswordChangePromptCancelled;
		
		if(arg1 != arg2)
		{
			EtceteraAndroid.showAlertPromptWithTwoFields("Password Set Error", "Passwords input were not the same!", "", "password", "", "Re-enter password", "Okay", "Cancel");
        	EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent += PasswordChangePrompt;
        	EtceteraAndroidManager.twoFieldPromptCancelledEvent += PasswordChangePromptCancelled;
		}
		else if(arg1.Length < 6)
		{
			EtceteraAndroid.showAlertPromptWithTwoFields("Password Set Error", "Password must be at least 6 characters!", "", "password", "", "Re-enter password", "Okay", "Cancel");
        	EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent += PasswordChangePrompt;
        	EtceteraAndroidManager.twoFieldPromptCancelledEvent += PasswordChangePromptCancelled;
		}
		else
		{
			success = true;
			ChangePassword(arg1);
		}
		
		if(success)
		{
			GameObject netMenu = Instantiate(Resources.Load("SkyVuNetworkMainMenu")) as GameObject;
			netMenu.transform.parent = transform.parent;
			netMenu.transform.localPosition = new Vector3(0, 0, -1);
		}
	}
	
	private void PasswordChangePromptCancelled()
	{
		EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent -= PasswordChangePrompt;
		EtceteraAndroidManager.twoFieldPromptCancelledEvent -= PasswordChangePromptCancelled;
	}
	
	/// <summary>
	/// Sends an update whose catalog is the current catalog plus "::" and the new password. On
	/// success the saved user's catalog becomes the new password alone, so it no longer equals the
	/// device identifier and the password prompt is not shown again.
	/// </summary>
	private void ChangePassword(string newPass)
	{
		UserEntity user = FortressGameManager.Instance.UserManager.CurrentUser;

		SkyVuNetworkProxy proxy = SkyVuNetworkProxy.Instance;
      	Services service = Services.UserModify;

		UserEntity userInfo = new UserEntity();
		userInfo.GamerTag = user.GamerTag;
		userInfo.Catalog = user.Catalog + "::" + newPass;
		userInfo.DeviceSerial = FortressGameManager.Instance.DeviceSerial;
		userInfo.UserId = user.UserId;
		userInfo.MethodType = (int)UserMethodType.Update;
		
		proxy.CallService<UserEntity> (service, userInfo, 
		(string json) => {
			EtceteraAndroid.showAlert ("Password Set Success", "Successfully set Password!", "Okay");
			UserEntity tempUser = null;
			var newUser = new UserEntity { UserId = user.UserId, Catalog = newPass, GamerTag = user.GamerTag };
			tempUser = newUser;
			DataManager.Instance.SaveUserInfo(tempUser);
			DataManager.Instance.SaveDataLocally ();
		}, 
		(string json) => {
			EtceteraAndroid.showAlert ("Set Password Failure", "Failed to set Password!", "Okay");
		});
	}
	
	/// <summary>
	/// Called as the exit action after the reverse animations have finished.
	/// </summary>
	public void LoadMultiplayerMenu()
	{
		Application.LoadLevel("MultiplayerIntroScene");
	}
}
