/*
 * Multiplayer mode menu that sends button releases to quick match, create game, join game or
 * close. On Start it requests buddy data and then checks the shared game-manager flags. A player
 * hosting an invite goes straight to game creation. An invited player joins the inviter's custom
 * room and opens the room menu as a client. That menu's map comes from the matching room in the
 * Photon room list. The join-failure handler is added only on the invited path, and is removed
 * when a failure occurs or the menu is destroyed.
 */
using SkyVuEngine.Core.Enums;
using UnityEngine;

public class MultiplayerSelectController : IButtonListener
{
	[SerializeField]
	private GameObject _createGamePrefab;
	[SerializeField]
	private GameObject _joinGamePrefab;
	
	public override void ButtonUnpressed (GUIButton button)
	{
		switch (button.name)
		{
			case "QuickMatchButton":
				QuickMatchButton ();
				break;
			case "CreateGameButton":
				CreateGameButton ();
				break;
			case "JoinGameButton":
				JoinGameButton ();
				break;
			case "XButton":
				Exit();
				break;
				
		}
	}
	
	private void Start()
	{
		LoginManager.Instance.GetBuddyRequests();
		LoginManager.Instance.GetBuddyList();
		
		if (FortressGameManager.Instance.IsInviteMatch)
		{
			FortressGameManager.Instance.IsRankedMatch = false;
			
			CreateGameButton();
		}
		else if(FortressGameManager.Instance.IsInvitedToMatch)
		{
			FortressGameManager.Instance.IsRankedMatch = false;
			
			// Join the room speicified via invite
			MatchMaking.Instance.JoinCustomRoom(FortressGameManager.Instance.InviterGamerTag);
			MatchMaking.Instance.MatchmakingJoinRoomFailed += GameInviteJoinRoomFailed;
			
			// Show the match menu
			GameObject instance = Instantiate(Resources.Load("MultiplayerRoomMenu")) as GameObject;
			instance.transform.parent = transform;
			instance.transform.localPosition = new Vector3(0,0,-2);
			MultiplayerRoomMenuController menu = instance.GetComponent<MultiplayerRoomMenuController>();
			menu.ShowThisPlayerAsClient();
			
			// Load the map data for this room.
			foreach (RoomInfo roomInfo in PhotonNetwork.GetRoomList())
			{
				if(roomInfo.name == FortressGameManager.Instance.InviterGamerTag)
				{
						// The map property is unboxed as an int before the enum cast, so it must
						// be stored as an int.
						menu.SetMap((MatchMakingMap)(int)roomInfo.customProperties["map"]);
						break;
				}
			}
		}
	}

	private void OnDestroy()
	{
		// Removing a handler that was never added does nothing, so this is fine whichever Start
		// path ran.
		MatchMaking.Instance.MatchmakingJoinRoomFailed -= GameInviteJoinRoomFailed;
	}


	private void GameInviteJoinRoomFailed()
	{
		GameObject instance = Instantiate(Resources.Load("MatchMakingErrorPopup")) as GameObject;
		instance.transform.parent = this.transform;
		instance.transform.localPosition = new Vector3(0,0,-4);
		MatchMakingErrorPopupMenu popup = instance.GetComponent<MatchMakingErrorPopupMenu>();
		popup.ErrorMessage = FortressGameManager.Instance.InviterGamerTag + "\nhas canceled the match.";
		popup.DisplayTime = 3;
		// Unsubscribes so a later join failure does not open a second popup.
		MatchMaking.Instance.MatchmakingJoinRoomFailed -= GameInviteJoinRoomFailed;
	}
	
	private void Exit()
	{
		Destroy(gameObject);
	}
	
	private void QuickMatchButton()
	{
		FortressGameManager.Instance.IsRankedMatch = true;
		
		// Random.value lies in [0,1], so this gives 0, 1 or 2, and gives 3 only at exactly 1. Both
		// 0 and 3 keep Field. For example, 0.5 * 3 = 1.5 truncates to 1, which picks Canyon.
		int random = (int)(Random.value * 3);
		
		MatchMakingMap map = MatchMakingMap.Field;
		
		switch (random)
		{
			case 1:
				map = MatchMakingMap.Canyon;
				break;
			case 2:
				map = MatchMakingMap.Jungle;
				break;
		}
		
		MatchMaking.Instance.StartSkillMatching (DataManager.Instance.PlayerRank, map);

		FortressGameManager.Instance.IsMultiplayerAIMatch = false;
		FortressGameManager.Instance.CurrentGameType = GameType.Multiplayer;
		FortressGameManager.Instance.CurrentGameMode = GameMode.Multiplayer;
		
		// The wait drop-down has no parent and sits at a fixed world position, so it outlives this
		// menu when the menu destroys itself.
		GameObject instance = (GameObject)Instantiate (Resources.Load("MultiplayerWaitDropDown"));
		instance.transform.position = new Vector3 (478, 310, -6);
		Destroy(gameObject);
	}

	
	private void CreateGameButton()
	{
		FortressGameManager.Instance.IsRankedMatch = false;
		// Sub-menus are parented to this menu at local z -2, so destroying this menu also removes
		// them.
		GameObject instance = (GameObject)Instantiate(_createGamePrefab);
		instance.transform.parent = transform;
		instance.transform.localPosition = new Vector3(0,0,-2);
	}
	
	private void JoinGameButton()
	{
		FortressGameManager.Instance.IsRankedMatch = false;
		
		GameObject instance = (GameObject)Instantiate (_joinGamePrefab);
		instance.transform.parent = transform;
		instance.transform.localPosition = new Vector3(0,0,-2);
	}
	
	
}
