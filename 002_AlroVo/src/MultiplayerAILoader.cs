/*
 * Runs the load sequence for a match against the AI as one coroutine started from Start. It shows
 * the loading menu, waits for Photon offline mode, then spawns the level manager, spawner, lanes
 * and maps, mostly one frame apart. It then places five fortresses per side through PhotonNetwork,
 * waits for the high and low resource stages and for AI readiness, and finally starts the match
 * and adds the HUD. OnDestroy tells MatchMaking the single-player session has ended.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiplayerAILoader : MonoBehaviour {
	[SerializeField]
	private float _gameSpeed = 1f;
	/// <summary>
	/// Added to both map prefabs' spawn positions, lifting them 10 units on Y.
	/// </summary>
	private Vector3 _mapoffset= new Vector3(0.0f,10.0f,0.0f);
	private void Start() {
		StartCoroutine(Load());
	}

	private void OnDestroy() {
		MatchMaking.Instance.SinglePlayerEnded();
	}
	
	private IEnumerator Load() {
		LoadingMenuController.Instance.Enable();
		
		yield return new WaitForSeconds(3.0f);
		
		Time.timeScale = _gameSpeed;
		
		AudioController.Instance.ClearCachedSounds();
		
		FortressGameManager.Instance.IsReady = false;
		
		Resources.UnloadUnusedAssets();
		
		// Load stalls here until some other code turns Photon offline mode on; the fortresses
		// below are created with PhotonNetwork.Instantiate.
		while (!PhotonNetwork.offlineMode)
			yield return null;

		FortressGameManager.Instance.IsReady = true;
		FortressGameManager.Instance.IsGameEnded = false;
		
		var level = Instantiate(ResourceManager.Instance.GetObject("LevelManager1")) as GameObject;
		level.name = "LevelManager";
		
		// Later steps read LevelManager.Instance, such as its MusicName, so this waits until an
		// instance exists.
		while (LevelManager.Instance == null)
			yield return null;
		
		// AI matches skip this gate; otherwise IsReady, set true just above, and RPCManager's
		// WaitingForPlayers must both allow it.
		if(!FortressGameManager.Instance.IsMultiplayerAIMatch)
			while (!FortressGameManager.Instance.IsReady || RPCManager.Instance.WaitingForPlayers)
				yield return null;
		
		while (!ResourceManager.Instance.IsHighDone)
			yield return new WaitForEndOfFrame();
		
		yield return new WaitForEndOfFrame();
		
		var spawner = Instantiate(ResourceManager.Instance.GetObject("MultiplayerSpawner")) as GameObject;
		spawner.name = "Spawner";
		
		yield return new WaitForEndOfFrame();
		
		var player1Lanes = Instantiate(ResourceManager.Instance.GetObject("Player1Lanes")) as GameObject;
		player1Lanes.name = "Player1Lanes";

		yield return new WaitForEndOfFrame();
		
		var player2Lanes = Instantiate(ResourceManager.Instance.GetObject("Player2Lanes")) as GameObject;
		player2Lanes.name = "Player2Lanes";
		
		yield return new WaitForEndOfFrame();
		
		var player1Map = Instantiate(ResourceManager.Instance.GetObject("Player1Map")) as GameObject;
		player1Map.name = "Player1Map";
		player1Map.transform.position += _mapoffset;
		
		
		yield return new WaitForEndOfFrame();
		
		var player2Map = Instantiate(ResourceManager.Instance.GetObject("Player2Map")) as GameObject;
		player2Map.name = "Player2Map";
		player2Map.transform.position += _mapoffset;
		
		yield return new WaitForSeconds(1.0f);
		
		MultiplayerSpawner.Instance.LanesLoaded = true;
		
		// Create Player 2 fortresses
		var fortressPrefab = "Fortress01";
		// Picks a prefab tier and rebases the level into it, e.g. 14 falls in 12–17, giving
		// Fortress03 with level 2. Any level outside the listed ranges, such as 3 or 24, keeps
		// Fortress01 and its raw value.
		var fortLevel = DataManager.Instance.FortressLevel;
		
		if(fortLevel>=6 && fortLevel<=11){
			fortLevel-=6;
			fortressPrefab = "Fortress02";	
		} else if(fortLevel>=12 && fortLevel<=17){
			fortLevel-=12;
			fortressPrefab = "Fortress03";	
		} else if(fortLevel>=18 && fortLevel<=23){
			fortLevel-=18;
			fortressPrefab = "Fortress04";	
		} else if(fortLevel>=25 && fortLevel<=30){
			fortressPrefab = "Fortress05";	
			fortLevel-=25;
		} else if(fortLevel>=35 && fortLevel<=40){
			fortressPrefab = "Fortress06";	
			fortLevel-=35;
		}
		
		
		for(int i=0; i<5; i++){
			// Instantiation data: fortress name, side tag, a start time half a second past the
			// current Photon time, and the rebased level.
			object[] fdata = {"Player2fortress"+i, "EnemyRight", PhotonNetwork.time + 0.5f, fortLevel};
			// Stacks fortresses downward: i=0 sits at y 500, z 0.99 and i=4 at y 140, z 0.95.
			PhotonNetwork.Instantiate(fortressPrefab, new Vector3(910f, 500+ i*-90, 1f-(i+1)/100f), Quaternion.identity, 0, fdata);
		}
		// Create Player 1 fortresses
		for(int i=0; i<5; i++){
			object[] fdata = {"Player1fortress"+i, "EnemyLeft", PhotonNetwork.time + 0.5f, fortLevel};
			PhotonNetwork.Instantiate(fortressPrefab, new Vector3(-750f, 500+ i*-90, 1f-(i+1)/100f), Quaternion.identity, 0, fdata);
		}
		yield return new WaitForEndOfFrame();
		
		
		// Each lane child must carry a Lane component; tiles are found only after the fortresses
		// exist and a frame has passed.
		for(int i=0; i<player1Lanes.transform.childCount; i++){
			player1Lanes.transform.GetChild(i).gameObject.GetComponent<Lane>().FindBeginningTile();
		}
		for(int i=0; i<player2Lanes.transform.childCount; i++){
			player2Lanes.transform.GetChild(i).gameObject.GetComponent<Lane>().FindBeginningTile();
		}
		
		while (!ResourceManager.Instance.IsLowDone)
			yield return new WaitForEndOfFrame();

		string musicName = LevelManager.Instance.MusicName;
		// An empty music name skips starting a theme.
		if (musicName.Length > 0)
		{
			AudioController.Instance.ThemeLoadAndPlay(LevelManager.Instance.MusicName);
		}

		// AI player
		Instantiate(Resources.Load("AIPlayer"));
		// The player's own hero, on its side
		FortressGameManager.Instance.SpawnSelectedHero();
		while (AIPlayerController.Instance == null || !AIPlayerController.Instance.AIReady)
				yield return null;
		
		// Time scale is applied again before control returns to play.
		Time.timeScale = _gameSpeed;
		
		LoadingMenuController.Instance.Disable();
		
		FortressGameManager.Instance.IsStarted = true;
		
		FortressGameManager.Instance.MultiplayerStartTime = Time.realtimeSinceStartup;
		
		StartGame();
	}
	
	private void StartGame() {
		var hud = Instantiate(Resources.Load("InGameHUD")) as GameObject;
		// The HUD goes under the scene object named Anchor at its local origin.
		hud.transform.parent = GameObject.Find("Anchor").transform;
		hud.transform.localPosition = Vector3.zero;
		
		LoadingManager.Instance.UnloadAllStartGame();
	}
	
}
