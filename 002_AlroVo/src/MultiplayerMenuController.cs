/*
 * Drives the multiplayer menu screen. Start fills shared game-manager state, picks up to four
 * enemies, subscribes to matchmaking events and opens the hero sub-menu. Button releases then open
 * sub-menus or start a match, gated by the tutorial state. A matchmaking disconnect hides the
 * sibling menus, shows an error popup and returns to the intro scene after three real seconds.
 * OnDestroy removes the event handlers that Start added.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SkyVuEngine.Core.Enums;

/// <summary>
/// A derived class of IButtonListener for handling button press inputs.
/// Inherits from MonoBehaviour, so it can be attached to a game object.
/// </summary>
public class MultiplayerMenuController : IButtonListener
{
	/// <summary>
	/// Enemy types this menu may offer; RandomlySelectEnemies uses it as a filter on the player's
	/// unlocked enemies, and its order sets the search order.
	/// </summary>
	[SerializeField] private List<EnemyName> _enemies;
	/// <summary>
	/// Prefab cloned six times by CreateBoxFrames.
	/// </summary>
	[SerializeField] private GameObject _frame;
	/// <summary>
	/// Container for the tower frames; the TowerButton branch replaces it with an empty object of
	/// the same name under the same parent.
	/// </summary>
	[SerializeField] private GameObject _mulitplayerTowers;
	[SerializeField] private tk2dSprite _heroBox;
	[SerializeField] private tk2dSprite _weaponConfirmSprite;
	
	/// <summary>
	/// Must run before any button release, since it sets the game type and mode that the QuickMatch
	/// branch later overwrites.
	/// </summary>
	public void Start()
	{
		FortressGameManager.Instance.MyRankStatus = FortressGameManager.RankStatus.None;
		
		// If the unlock towers debug is turned on, unlock all towers automatically.
		if(FortressGameManager.Instance.UnlockTowersDebug)
		{
			// In debug unlock mode, each TowerName value is added by its enum name, so DataManager
			// receives strings rather than enum values.
			Array allValues = Enum.GetValues(typeof(TowerName));
			foreach(var towerName in allValues)
			{
				DataManager.Instance.AddTower(towerName.ToString());
			}
		}
		
		// Built from every configured enemy, unfiltered, unlike the unlocked subset that
		// RandomlySelectEnemies writes to MultiplayerEnemies.
		List<string> enemyNames = new List<string>();
		
		// Loads the profile before RandomlySelectEnemies reads DataManager's enemy list.
		ProfileLoader.Instance.LoadMultiplayerProfile();
		foreach(var enemies in _enemies)
		{
			enemyNames.Add(enemies.ToString());
		}
		RandomlySelectEnemies();
		FortressGameManager.Instance.VersusEnemies = enemyNames;
		
		// Each += here is matched by a -= in OnDestroy; a new Action over the same instance method
		// compares equal, so the removal works.
		MatchMaking.Instance.OnRoomComplete += new Action(RoomComplete);
		MatchMaking.Instance.MatchmakingDisconnectFromPhoton += new Action(LostConnectionToPhoton);
		FortressGameManager.Instance.CurrentGameType = GameType.Multiplayer;
		FortressGameManager.Instance.CurrentGameMode = GameMode.Multiplayer;
		
		// The hero pre-game menu opens by default, at z = -3 like the other sub-menus.
		GameObject preGameHeroMenu = Instantiate(Resources.Load("PreGameHeroMenu")) as GameObject;
		preGameHeroMenu.transform.parent = GameObject.Find("Anchor").transform;
		preGameHeroMenu.transform.localPosition = new Vector3(0, 0, -3);
		
		if(LoadingMenuController.Instance != null)
		{
			LoadingMenuController.Instance.Disable();
		}
		
		FriendObserver.Instance.ShouldUpdate = true;
	}
		
	/// <summary>
	/// Pausing always disconnects; on resume it disconnects only if a connection is still reported.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			PhotonNetwork.Disconnect();
		}
		else
		{
			if(PhotonNetwork.connected)
			{
				PhotonNetwork.Disconnect();
			}
		}
	}
	
	/// <summary>
	/// Presses are ignored; all handling happens on release.
	/// </summary>
	public override void ButtonPressed(GUIButton button){}
	
    /// <summary>
    /// This fuction is called when a button is released
    /// </summary>
    /// <param name="button">
    /// A <see cref="GUIButton"/>
    /// </param>
    public override void ButtonUnpressed(GUIButton button)
    {
		// During these two tutorial steps, only a button whose name contains the expected name
		// gets through; all others return early.
		if(TutorialManager.Instance.TutorialState == TutorialState.PressPlay || 
		   TutorialManager.Instance.TutorialState == TutorialState.PlayQuickMatch)
		{
			if(!button.name.Contains(TutorialManager.Instance.ButtonToBePressed))
			{
				return;
			}	
		}
		
		// Buttons are matched by substring of the object name, and the first matching branch wins,
		// so branch order matters when names overlap.
		if(button.name.Contains("BackButton"))
		{
			GameObject mainMenu = Instantiate(Resources.Load("MainMenu")) as GameObject;
			mainMenu.transform.parent = transform.parent;
			mainMenu.transform.localPosition = Vector3.zero;
			// The main menu replaces this one under the same parent, so this object is destroyed
			// and OnDestroy unsubscribes its handlers.
			Destroy(gameObject);
		}
		else if(button.name.Contains("CreateGameButton"))
		{
			GameObject createGameMenu = Instantiate(Resources.Load("GameModesMenu")) as GameObject;
			createGameMenu.transform.parent = transform.parent;
			createGameMenu.transform.localPosition = new Vector3(0, 0, -2);
		}
		else if(button.name.Contains("QuickMatchButton"))
		{
			if(TutorialManager.Instance.TutorialState == TutorialState.PlayQuickMatch)
			{
				StartCoroutine(TutorialManager.Instance.NextTutorialState());
			}
			
			// A player with no recorded wins or losses gets an AI match in its own scene, marked
			// as Campaign type but Multiplayer mode, instead of skill matching.
			if(DataManager.Instance.Wins + DataManager.Instance.Losses == 0)
			{
				FortressGameManager.Instance.IsMultiplayerAIMatch = true;
				FortressGameManager.Instance.CurrentGameType = GameType.Campaign;
				FortressGameManager.Instance.CurrentGameMode = GameMode.Multiplayer;
				MatchMaking.Instance.SinglePlayerStarted();
				Application.LoadLevel(SceneNames.MultiplayerAI.ToString());
			}
			else
			{
				// Random.value is in [0, 1], so this truncates to 0, 1, 2 or, only at exactly 1.0,
				// 3. For example, 0.5 gives 1.5, then 1, which selects Canyon. A value of 0 or 3
				// keeps the default Field.
				int randomVal = (int)(UnityEngine.Random.value * 3.0f);
				MatchMakingMap mapSelection = MatchMakingMap.Field;
				switch(randomVal)
				{
				case 1:
					mapSelection = MatchMakingMap.Canyon;
					break;
				case 2:
					mapSelection = MatchMakingMap.Jungle;
					break;
				}
				
				MatchMaking.Instance.StartSkillMatching(DataManager.Instance.PlayerRank, mapSelection);
				FortressGameManager.Instance.IsMultiplayerAIMatch = false;
				FortressGameManager.Instance.CurrentGameType = GameType.Multiplayer;
				FortressGameManager.Instance.CurrentGameMode = GameMode.Multiplayer;
			}
			
			// The waiting drop-down is created on both branches, offset from the other sub-menus
			// at z = -6.
			GameObject quickmatchMenu = Instantiate(Resources.Load("MultiplayerWaitDropDown")) as GameObject;
			quickmatchMenu.transform.parent = transform.parent;
			quickmatchMenu.transform.localPosition = new Vector3(478, -216, -6);
			
		}
		else if(button.name.Contains("TowerButton"))
		{
			// The container's parent is kept so the fresh container can be attached in the same
			// place after the old one, and any frames in it, is destroyed.
			GameObject anchor = _mulitplayerTowers.transform.parent.gameObject;
			Destroy(_mulitplayerTowers);
			_mulitplayerTowers = new GameObject("MultiplayerTowers");
			_mulitplayerTowers.transform.parent = anchor.transform;
			
			GameObject towerMenu = Instantiate(Resources.Load("PreGameTowerMenu")) as GameObject;
			towerMenu.transform.parent = transform.parent;
			towerMenu.transform.localPosition = new Vector3(0, 0, -3);
		}
		else if(button.name.Contains("EnemyButton"))
		{
			// Shifts the tower container 7000 units along negative world x instead of destroying
			// it, so its children survive while the enemy menu is open.
			_mulitplayerTowers.transform.position += new Vector3(-7000,0,0);
			
			GameObject enemyMenu = Instantiate(Resources.Load("PreGameEnemyMenu")) as GameObject;
			enemyMenu.transform.parent = transform.parent;
			enemyMenu.transform.localPosition = new Vector3(0, 0, -3);
		}
		else if(button.name.Contains("HeroButton"))
		{
			GameObject preGameHeroMenu = Instantiate(Resources.Load("PreGameHeroMenu")) as GameObject;
			preGameHeroMenu.transform.parent = transform.parent;
			preGameHeroMenu.transform.localPosition = new Vector3(0, 0, -3);
		}
		else if(button.name.Contains("FriendButton"))
		{
			GameObject friendMenu = Instantiate(Resources.Load("FriendsMenu")) as GameObject;
			friendMenu.transform.parent = transform.parent;
			friendMenu.transform.localPosition = new Vector3(0, 0, -5);
		}
    }

	/// <summary>
	/// Lays out six frames in a row at local x = 230 + 95·i (230, 325, …, 705) relative to this
	/// menu's parent. They are then reparented under the tower container. Assigning
	/// transform.parent keeps world position, so the layout is kept.
	/// </summary>
	public void CreateBoxFrames()
	{
		for(int i = 0; i < 6; i++)
		{
			GameObject towerFrame = Instantiate(_frame) as GameObject;
			towerFrame.transform.parent = transform.parent;
			towerFrame.transform.localPosition = new Vector3(i * 95.0f + 230.0f, 13.0f, -3.0f);
			towerFrame.transform.localScale = new Vector3(0.63f, 0.63f, 1.0f);
			towerFrame.transform.parent = _mulitplayerTowers.transform;
		}
	}
	
	
	/// <summary>
	/// Maps the selected hero's enum name to a hero-box sprite and a weapon-confirm sprite, then
	/// shows the weapon sprite. A name with no case leaves both sprites and the renderer unchanged.
	/// </summary>
	private void SetHero()
	{
		string myHero = FortressGameManager.Instance.SelectedHero.ToString();
		switch(myHero)
		{
		case "OliverRifle":
			_heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_oliver");
			_weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_rifle");
			FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.OliverRifle;
			_weaponConfirmSprite.renderer.enabled = true;
			break;
		case "OliverKatana":
			_heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_oliver");
			_weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_katana");
			FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.OliverKatana;
			_weaponConfirmSprite.renderer.enabled = true;
			break;
		case "GrahamGenerate":
			_heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_graham");
			_weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_grahamgen");
			FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.GrahamGenerate;
			_weaponConfirmSprite.renderer.enabled = true;
			break;
		case "GrahamAttack":
			_heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_graham");
			_weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_grahamattack");
			FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.GrahamAttack;
			_weaponConfirmSprite.renderer.enabled = true;
			break;
		case "AstoriaRifle":
			_heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_astoria");
			_weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_viper");
			FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.AstoriaRifle;
			_weaponConfirmSprite.renderer.enabled = true;
			break;
		case "AstoriaTrap":
			_heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_astoria");
			_weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_icetrap");
			FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.AstoriaTrap;
			_weaponConfirmSprite.renderer.enabled = true;
			break;
		case "RiggsMiniGun":
			_heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_riggs");
			_weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_minigun");
			FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.RiggsMiniGun;
			_weaponConfirmSprite.renderer.enabled = true;
			break;
		case "RiggsLaser":
			_heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_riggs");
			_weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_laser");
			FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.RiggsLaser;
			_weaponConfirmSprite.renderer.enabled = true;
			break;
		case "TillmanMortar":
			_heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_tillman");
			_weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_bearzooka");
			FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.TillmanMortar;
			_weaponConfirmSprite.renderer.enabled = true;
			break;
		case "TillmanPhatMan":
			_heroBox.spriteId = _heroBox.collection.GetSpriteIdByName("hero_box_tillman");
			_weaponConfirmSprite.spriteId = _weaponConfirmSprite.collection.GetSpriteIdByName("weapon_confirm_phatman");
			FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.TillmanPhatMan;
			_weaponConfirmSprite.renderer.enabled = true;
			break;
		}
	}
	
	
	private void RandomlySelectEnemies()
	{
		// Keeps only unlocked enemies that also appear in _enemies, in the order of the unlocked
		// list, adding each at most once per unlocked entry.
		List<string> myUnlockables = DataManager.Instance.GetEnemies();
		List<string> myEnemies = new List<string>();
		List<string> theChosenOnes = new List<string>();
		foreach(string unlockable in myUnlockables)
		{
			bool isEnemyFound = false;
			for(int i = 0; i < _enemies.Count && !isEnemyFound; i++)
			{
				if(_enemies[i].ToString() == unlockable)
				{
					myEnemies.Add(_enemies[i].ToString());
					isEnemyFound = true;
				}
			}
		}
		int enemyCount = 0;
		bool[] enemyChosen = new bool[myEnemies.Count];
		// With four or fewer candidates all are taken. Each gets a "Box" suffix, so an enemy named
		// X becomes "XBox".
		if(myEnemies.Count <= 4)
		{
			foreach(string enemy in myEnemies)
				{
					theChosenOnes.Add(enemy + "Box");
				}
				FortressGameManager.Instance.MultiplayerEnemies = theChosenOnes.ToArray();
		}
		else
		{
			// Rejection sampling: it draws indices until four distinct ones are marked. This ends
			// because the else branch guarantees at least five candidates.
			while(enemyCount < 4)
			{
				int randomIndex = UnityEngine.Random.Range(0, myEnemies.Count);
				if(!enemyChosen[randomIndex])
				{
					enemyChosen[randomIndex] = true;
					enemyCount++;
				}
			}
			
			// The output follows candidate order, not draw order. For example, with six candidates
			// and draws 4, 1, 4, 0, 5, indices 0, 1, 4 and 5 are emitted in that order.
			for(int i = 0; i < myEnemies.Count; i++)
			{
				if(enemyChosen[i])
				{
					theChosenOnes.Add(myEnemies[i].ToString() + "Box");
				}
			}
			
			FortressGameManager.Instance.MultiplayerEnemies = theChosenOnes.ToArray();
		}
	}
	
	private void OnReceivedRoomList()
	{
	}
	
	/// <summary>
	/// Raised by matchmaking when a room is ready; it moves the game to the versus menu in
	/// multiplayer mode.
	/// </summary>
	private void RoomComplete()
	{
		FortressGameManager.Instance.GameState = GameState.VersusMenu;
		FortressGameManager.Instance.CurrentGameMode = GameMode.Multiplayer;
		FortressGameManager.Instance.CurrentGameType = GameType.Multiplayer;
	}
	
	private void LostConnectionToPhoton()
	{
		// The handler only starts the coroutine, so the three-second wait runs across frames
		// instead of blocking the event call.
		StartCoroutine(DisconnectRoutine());
	}
	
	/// <summary>
	/// Disables all the menus and puts up a pop up message saying that the device lost connection to photon.
	/// </summary>
	/// <returns>
	/// Returns the coroutine that need to complete.
	/// </returns>
	private IEnumerator DisconnectRoutine()
	{
		// Deactivate all the menus
		for(int i = 0; i < transform.parent.GetChildCount(); i++)
		{
			// Every sibling under the shared parent is hidden except this menu, which must stay
			// active to run the coroutine and hold the popup.
			GameObject obj = transform.parent.GetChild(i).gameObject;
			if(obj != gameObject)
			{
				obj.SetActive(false);
			}
		}
		
		GameObject errorPopup = Instantiate(Resources.Load("MatchMakingErrorPopup")) as GameObject;
		// The popup is parented to this menu, not the parent, so it stays visible after the
		// siblings are deactivated.
		errorPopup.transform.parent = transform;
		errorPopup.transform.localPosition = new Vector3(0, 0, -10);
		
		MatchMakingErrorPopupMenu errorController = errorPopup.GetComponent<MatchMakingErrorPopupMenu>();
		
		errorController.ErrorMessage = "Error: lost connection to servers.";
		errorController.DisplayTime = 10;
		
		// Uses real time, which is not scaled by Time.timeScale, so the three-second wait holds
		// even if the game is paused or slowed. The scene loads after three seconds, even though
		// the popup's DisplayTime is 10.
		float displayTime = Time.realtimeSinceStartup + 3;
		while(displayTime > Time.realtimeSinceStartup)
		{
			yield return null;
		}
		
		Application.LoadLevel("IntroScene");
		
		yield break;
	}
	
	public void OnDestroy()
	{
		// Detaches both handlers so a destroyed menu isn't called back by the matchmaking
		// singleton, which outlives it.
		MatchMaking.Instance.OnRoomComplete -= new Action(RoomComplete);
		MatchMaking.Instance.MatchmakingDisconnectFromPhoton -= new Action(LostConnectionToPhoton);
	}
}
