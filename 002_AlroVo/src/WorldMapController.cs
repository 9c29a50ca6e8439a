/*
 * Drives the world map screen. Awake reads DataManager.LevelProgress to pick each level flag's
 * animation and to compute _levelCap, the furthest node the player may walk to. Start sets the
 * endless button and may begin the quick-match tutorial, and Update pans the map towards the
 * player avatar each frame. Button presses move the avatar to a node, clamped by _levelCap and the
 * campaign 3 lock. Button releases load a level (fade, loading menu, then CampaignManager), or
 * open quick match, main menu, leaderboard or currency screens. Once a level load begins,
 * _loadingLevel stops all further button handling.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Linq;
using System.Collections;


public class WorldMapController : IButtonListener {

		/// <summary>
		/// Set in Awake, so it refers to the most recently awakened map.
		/// </summary>
		public static WorldMapController Instance;
		
		[SerializeField] private WorldMapPlayerController _player;
		[SerializeField] private List<GUIButton> _mapButtons;
		[SerializeField] private List<tk2dAnimatedSprite> _levelFlags;
		[SerializeField] private tk2dSprite _darkSprite;
		[SerializeField] private Renderer _campaign3Renderer;
		[SerializeField] private Collider _campaign3Collider;
	
		[SerializeField] private Transform _scrollTransform;
		/// <summary>
		/// x and y are the min and max for the scroll x position; z and w are the min and max for
		/// y.
		/// </summary>
		[SerializeField] private Vector4 _cameraBounds = new Vector4(-1080.0f, 0.0f, 0.0f, 700.0f);
		
		[SerializeField] private Vector2 _playerCameraOffset = new Vector2(500.0f, 400.0f);
		
		[SerializeField] private GameObject _quickMatchButton;
		[SerializeField] private List<TextMesh> _quickmatchRewardTextMeshes;

		/// <summary>
		/// Highest node index the player may walk to. It is null until Awake fills it in.
		/// </summary>
		private int? _levelCap = null;
		
		/// <summary>
		/// Set when a level load starts and never cleared here, so button input stays ignored for
		/// the rest of this object's life.
		/// </summary>
		private bool _loadingLevel = false;
		
		[SerializeField] private GUIButton _playEndlessButton;
	
		[SerializeField] private string _enterNodeSound = "sfx_map_enternode";

		void Awake( )
		{
			Instance = this;
			
			// The unlock flag raises every progress value of 0 or below to 1, so each level counts
			// as played before the flags and cap are worked out.
			if(FortressGameManager.Instance.UnlockLevelCompletion)
			{
				for (int i = 0; i < DataManager.Instance.LevelProgress.Count; i++)
        		{
            		if (DataManager.Instance.LevelProgress[i] <= 0)
                		DataManager.Instance.LevelProgress[i] = 1;
        		}
			}
			
			// While the second level has no progress, the quick match button is moved off screen
			// rather than disabled.
			if(DataManager.Instance.LevelProgress[1] <= 0)
			{
				_quickMatchButton.transform.position = new Vector3(-100, -100, 1000);
			}
			
			Time.timeScale = 1.0f;

			foreach (TextMesh mesh in _quickmatchRewardTextMeshes)
			{
				// Shows the daily award if the last win was before today, otherwise the smaller
				// repeat award.
				if(DataManager.Instance.DayOfLastWin < DataManager.Instance.Today)
				{
					mesh.text = "x" + DataManager.Instance.DailyMultiplayerPremiumAward;
				}
				else
				{
					mesh.text = "x" + DataManager.Instance.RepeatMultiplayerPremiumAward;
				}
			}
			
			AudioController.Instance.LoadSound(_enterNodeSound);
			
			FlurryLoggingManager.Instance.LogEvent("Started using World Map", false);
			
			List<int> current = DataManager.Instance.LevelProgress;
			
			// When campaign 3 is already unlocked, its lock overlay is hidden and its collider
			// moved away, the same steps as BoughtCampaign3.
			if(DataManager.Instance.Campaign3Unlocked)
			{
				_campaign3Renderer.enabled = false;
				_campaign3Collider.enabled = false;
				_campaign3Collider.transform.position = new Vector3(-100,-100,-100);
			}
			
			// LevelProgress must have at least as many entries as there are flags. A value of 0
			// plays "Blue", 1 to 3 play the star animations, and any other value plays nothing.
			for(int i = 0; i < _levelFlags.Count; i++)
			{
				switch(current[i])
				{
					case 0:
						_levelFlags[i].Play("Blue");
					
						// The first unplayed node becomes the cap, so the player can reach exactly
						// one new level.
						if(!_levelCap.HasValue)
						{
							_levelCap = i;
						}
						
						break;
					case 1:
						_levelFlags[i].Play("one");	
						break;
					case 2:
						_levelFlags[i].Play("two");
						break;
					case 3:
					
						_levelFlags[i].Play("three");						
						break;
				}
				
				// If the final node has progress, the cap is the last index and the whole map is
				// reachable.
				if(i == _levelFlags.Count - 1 && current[i] > 0)
				{
					_levelCap = i;
				}
				
				// Flags beyond the cap are hidden. For progress [3,2,0,0] the cap becomes 2, flag
				// 2 plays "Blue" and flag 3 is hidden.
				if(_levelCap.HasValue && _levelCap.Value < i)
				{
					_levelFlags[i].renderer.enabled = false;
				}
			}
			
			// Covers the case where no flag set the cap, such as an empty flag list.
			if(!_levelCap.HasValue)
			{
				_levelCap = 0;
			}			
		}
		

	
		void Start()
		{
			//This will get rid of matchmaking if the server stays alive
			if(MatchMaking.Instance != null)
			{
				MatchMaking.Instance.SinglePlayerEnded();
			}
			if(_darkSprite != null)
				StartCoroutine(DarkDisappearRoutine());
		
		
			// Converts campaign and level to a node index; campaign 2, level 3 gives (2-1)*10 +
			// 3-1 = 12.
			CheckCanPlayEndless((CampaignManager.Instance.CurrentCampaign - 1)*10 + CampaignManager.Instance.CurrentLevel - 1);		
			
			if(CampaignManager.Instance.CurrentCampaign == 1)
			{
				// The quick match tutorial starts only in campaign 1, with the cap at node 5 and
				// no wins or losses recorded.
				if(_levelCap == 5 && DataManager.Instance.Losses + DataManager.Instance.Wins == 0)
				{
					TutorialManager.Instance.SetTutorial(Tutorial.StartQuickMatch);
					StartCoroutine(TutorialManager.Instance.NextTutorialState());
				}
			}
			
			FriendObserver.Instance.ShouldUpdate = true;
		}
		
		/// <summary>
		/// Waits 0.2s, then fades the dark overlay from fully opaque to clear in 0.05 steps every
		/// 0.025s, which takes 20 steps (about 0.5s). It always starts at alpha 1, whatever the
		/// sprite's current alpha is.
		/// </summary>
		private IEnumerator DarkDisappearRoutine()
		{
			yield return new WaitForSeconds(0.2f);
			float alpha = 1.0f;
			
			Color c = _darkSprite.color;
			
			while(alpha > 0.0f)
			{
				alpha -= 0.05f;
				
				if(alpha <= 0.0f)
				{
					alpha = 0.0f;
				}
				
				c.a = alpha;
			
				_darkSprite.color = c;
				yield return new WaitForSeconds(0.025f);
			}
		}
		
		/// <summary>
		/// Fades from the overlay's current alpha up to opaque with the same step size and
		/// interval. This lets a fade-in begin partway through an interrupted fade-out.
		/// </summary>
		private IEnumerator DarkAppearRoutine()
		{
			Color c = _darkSprite.color;
			float alpha = c.a;

			while(alpha < 1.0f)
			{
				alpha += 0.05f;
				
				if(alpha >= 1.0f)
				{
					alpha = 1.0f;
				}

				c.a = alpha;
			
				_darkSprite.color = c;
				yield return new WaitForSeconds(0.025f);
			}
		}
	
		/// <summary>
		/// Input is locked first and the fade-out is stopped. The sound plays, then the routine
		/// waits for the full fade-in and shows the loading menu. It waits one frame before
		/// StartLevel, so the level loads behind a dark, covered screen.
		/// </summary>
		private IEnumerator LoadLevelRoutine(int node, bool isEndless)
		{
			_loadingLevel = true;
			StopCoroutine("DarkDisappearRoutine");
			yield return null;
			
			
			AudioController.Instance.PlayCachedSound(_enterNodeSound, 0.1f);
			
			yield return StartCoroutine(DarkAppearRoutine());
	
			LoadingMenuController.Instance.Enable();
	
			yield return null;
	
			StartLevel(node, isEndless);
		}
	
		void Update( )
		{
			FollowPlayer();
		}
		
		
		
		/// <summary>
		/// The goal is the player offset minus the avatar's local position, clamped to
		/// _cameraBounds. Each frame the map moves deltaTime times the remaining distance, which
		/// eases it in. Example: 100 units away at deltaTime 0.02 moves 2 units.
		/// </summary>
		private void FollowPlayer()
		{
			Vector3 goalPosition = _scrollTransform.position;
			Vector3 newPosition = _scrollTransform.position;
			goalPosition.x = Mathf.Clamp( _playerCameraOffset.x - _player.transform.localPosition.x, _cameraBounds.x, _cameraBounds.y);
			goalPosition.y = Mathf.Clamp( _playerCameraOffset.y - _player.transform.localPosition.y, _cameraBounds.z, _cameraBounds.w);
			
			if(newPosition.x != goalPosition.x)
			{
				newPosition.x += ( goalPosition.x - newPosition.x ) * Time.deltaTime;
			}
			
			if(newPosition.y != goalPosition.y)
			{
				newPosition.y += ( goalPosition.y - newPosition.y ) * Time.deltaTime;
			}
	
			_scrollTransform.position = newPosition;
		}
	
		
		
		/// <summary>
		/// Maps a node to campaign and level in blocks of ten: node 13 gives campaign 2, level 4.
		/// Nodes of 30 or more start nothing.
		/// </summary>
		private void StartLevel(int node, bool isEndless)
		{
			if(node < 10)
			{
				CampaignManager.Instance.CurrentLevel = node + 1;
				CampaignManager.Instance.LoadAndStartLevel(node + 1, 1, true, isEndless);
			}
			else if(node < 20)
			{
				CampaignManager.Instance.CurrentLevel = node - 9;
				CampaignManager.Instance.LoadAndStartLevel(node - 9, 2, true, isEndless);
			}
			else if(node < 30)
			{
				CampaignManager.Instance.CurrentLevel = node - 19;
				CampaignManager.Instance.LoadAndStartLevel(node - 19, 3, true, isEndless);
			}
		}
	
		/// <summary>
		/// Shows the loading menu and waits for the frame to finish. It then opens MultiplayerMenu
		/// beside the map under the same parent, advances the tutorial if it was waiting on quick
		/// match, and destroys this map object.
		/// </summary>
		private IEnumerator QuickMatchRoutine()
		{
			LoadingMenuController.Instance.Enable();
			
			yield return new WaitForEndOfFrame();
			
			GameObject buy = Instantiate(Resources.Load("MultiplayerMenu")) as GameObject;
			
			buy.transform.parent = transform.parent;
			buy.transform.localPosition = Vector3.zero;

			if(TutorialManager.Instance.TutorialState == TutorialState.SelectQuickMatch)
			{
				StartCoroutine(TutorialManager.Instance.NextTutorialState());
			}
			
			Destroy(gameObject);
		}
		
		/// <summary>
		/// Clears the tutorial and the current level before loading IntroScene, so nothing from the
		/// map session carries over.
		/// </summary>
		private IEnumerator MainMenuRoutine()
		{
			LoadingMenuController.Instance.Enable();
	
			yield return new WaitForEndOfFrame();
			
			TutorialManager.ResetTutorial();
			TutorialManager.DestroyInstance();
			
			CampaignManager.UnloadCurrentLevel();
			Application.LoadLevel("IntroScene");
		}
		
		/// <summary>
		/// The currency menu becomes a child of the map, placed at z -10.
		/// </summary>
		private void ShowIAP()
		{
			GameObject getCurrency = Instantiate(Resources.Load("GetCurrencyMenu")) as GameObject;
			getCurrency.transform.parent = transform;
			getCurrency.transform.localPosition = new Vector3(0, 0, -10);
		}
		
		/// <summary>
		/// During the quick match tutorial, only the quick match button is handled. Other buttons
		/// are dispatched by their GameObject name after the release is logged.
		/// </summary>
		public override void ButtonUnpressed(GUIButton button)
		{
			if(TutorialManager.Instance.TutorialState == TutorialState.SelectQuickMatch)
			{
				if(!button.name.Contains("QuickMatchButton"))
				{
					return;
				}
			}
			
			if(_loadingLevel || button == null)
			{
				return;
			}
			
			Dictionary<string, string> parms = new Dictionary<string, string>();
			parms.Add("menu name", "World Map Menu");
			parms.Add("button name", button.name);
			FlurryLoggingManager.Instance.LogEvent("ButtonUnPress", parms, false);
			
			if(button.name == "StashBox")
			{
				ShowIAP();
			}
			else if(button.name == "MainMenuButton")
			{
				StartCoroutine(MainMenuRoutine());
			}
			else if(button.name == "QuickMatchButton")
			{
				StartCoroutine(QuickMatchRoutine());
			}
			else if(button.name.Contains("LeaderBoard"))
			{
				// The leaderboards are set up before the menu is created. The menu is placed at z
				// -15 under the map's parent.
				LeaderBoardController.Instance.SetupLeaderBoards();
				
				GameObject lb = Instantiate(Resources.Load("LeaderBoardMenu")) as GameObject;	
				
				
				
				lb.transform.parent = transform.parent;
				lb.transform.localPosition = new Vector3(0, 0, -15);
				
				LeaderBoardMenuController lbm = lb.GetComponent<LeaderBoardMenuController>();
				// Derives level and campaign from the avatar's node: node 13 gives level 4,
				// campaign 2.
				lbm.Level = (_player.Node)%10 + 1;
				lbm.Campaign = _player.Node/10 + 1;
			}
			else if(button.name == _player.name || button.name == "PlayButton")
			{
				// A level starts only when the avatar is standing on a node. MatchMaking is told a
				// single-player game started, and friend updates stop before loading begins.
				if(!_player.IsWalking)
				{
					if(MatchMaking.Instance != null)
					{
						MatchMaking.Instance.SinglePlayerStarted();
					}
					
					FriendObserver.Instance.ShouldUpdate = false;
					
					
					StartCoroutine(LoadLevelRoutine(_player.Node, false));
				}					
			}
			else if(button.name == "PlayEndlessButton")
			{
				if(!_player.IsWalking)
				{
					if(MatchMaking.Instance != null)
					{
						MatchMaking.Instance.SinglePlayerStarted();
					}
					FriendObserver.Instance.ShouldUpdate = false;
					
					
					StartCoroutine(LoadLevelRoutine(_player.Node, true));
				}					
			}
		}
		/// <summary>
		/// Public hook to hide the campaign 3 lock once it is bought, mirroring the unlocked branch
		/// in Awake.
		/// </summary>
		public void BoughtCampaign3()
		{
			_campaign3Collider.enabled = false;
			_campaign3Renderer.enabled = false;
			_campaign3Collider.transform.position = new Vector3(-100, -100, -100);
		}
	
		private void ShowBuyCampaign3Menu()
		{
			GameObject buy = Instantiate(Resources.Load("BuyCampaign3Menu")) as GameObject;	
			
			buy.transform.parent = transform;
			buy.transform.localPosition = new Vector3(480, -200, -15);			
		}
		
		/// <summary>
		/// Presses move the avatar or open the campaign 3 purchase menu. Releases, handled in
		/// ButtonUnpressed, start levels.
		/// </summary>
		public override void ButtonPressed(GUIButton button)
		{
			if(TutorialManager.Instance.TutorialState == TutorialState.SelectQuickMatch)
			{
				if(!button.name.Contains("QuickMatchButton"))
				{
					return;
				}
			}
						
			if(_loadingLevel || button == null)
			{
				return;
			}
			
			Dictionary<string, string> parms = new Dictionary<string, string>();
			parms.Add("menu name", "World Map Menu");
			parms.Add("button name", button.name);
			FlurryLoggingManager.Instance.LogEvent("ButtonPress", parms, false);
			
			// Pressing the campaign 3 lock never moves the avatar. It opens the buy menu only
			// while the campaign is locked.
			if(button.name == _campaign3Collider.gameObject.name)
			{
				if(!DataManager.Instance.Campaign3Unlocked)
				{
					ShowBuyCampaign3Menu();
				}
				return;
			}
			
			// A button's position in _mapButtons is its node index.
			int index = _mapButtons.IndexOf(button);
			
			if(index > -1)
			{
				// With campaign 3 locked, any node from 20 up clamps to 19, the last campaign 2
				// node.
				if(index >= 20  && !DataManager.Instance.Campaign3Unlocked)
				{
					index = 19;
				}
				
			
				// Then the cap applies unless the debug unlock is on. Example: cap 7 and a press
				// on node 12 moves the avatar to node 7.
				if(_levelCap.HasValue && index > _levelCap.Value && !FortressGameManager.Instance.UnlockWorldMapDebug)
				{
					index = _levelCap.Value;
				}
				
				
				_player.MoveToNode(index);
				
				// The endless button follows the clamped target node, not the node the avatar is
				// leaving.
				CheckCanPlayEndless(index);
								
			}
		}
		
		/// <summary>
		/// Endless mode is enabled only for nodes whose progress value is exactly 3.
		/// </summary>
		private void CheckCanPlayEndless(int index)
		{
			if(DataManager.Instance.LevelProgress[index] == 3)
			{	
				_playEndlessButton.enable();
			}
			else
			{
				_playEndlessButton.disable();
			}
		}
		
}
