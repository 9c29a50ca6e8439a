/*
 * Loads a campaign level as a coroutine. It resets the shared game-manager state and destroys the
 * spawner and level manager left by a previous load. It then waits on the resource manager's
 * immediate, high and low priority flags before creating the objects that need each stage. Lanes
 * and the map are created only on the first load and kept across reloads, while the spawner and
 * level manager are rebuilt every time. The level's JSON entry supplies the recommended towers,
 * the enemy list for the pregame sign, the towers awarded on completion and the enemies registered
 * with the data manager. The coroutine also pauses until something else sets the game manager's
 * IsReady flag.
 */
using UnityEngine;
using System.Collections;
using System;

public class CampaignLoader : MonoBehaviour {

    /// <summary>
    /// True until the first Load reaches its end, and gates the one-time creation of the lanes and
    /// map.
    /// </summary>
    private bool _isFirstLoad = true;
    /// <summary>
    /// Holds the spawner from the previous load so the next Load can destroy it before making a new
    /// one.
    /// </summary>
    private GameObject _spawner;
    private GameObject _levelManager;
    /// <summary>
    /// Assigned only on the first load, so the same map stays under the camera across reloads.
    /// </summary>
    private GameObject _map;

    /// <summary>
    /// False from the moment LoadLevel is called until the last step of Load, and only this class
    /// can set it.
    /// </summary>
    public bool LoadIsComplete { get; private set; }

    void Start() {
        LoadLevel();
    }

    /// <summary>
    /// Can be called again to rebuild the level: it clears the completion flag and starts a fresh
    /// Load coroutine.
    /// </summary>
    public void LoadLevel() {
        LoadIsComplete = false;
        StartCoroutine(Load());
    }

    /// <summary>
    /// Puts every listed tower the player does not yet own into TowersAwardedOnComplete, for
    /// example towers ["A","B"] with A owned gives ["B"]. A missing "towers" key gives an empty
    /// list. Each enemy in the level's list is registered with the data manager.
    /// </summary>
    private void LoadLevelTowers(Hashtable levelData) {
        var towers = levelData["towers"] as System.Collections.ArrayList;
        var enemies = levelData["enemies"] as System.Collections.ArrayList;
        var unlockedTowers = new System.Collections.Generic.List<string>();
        if (towers != null) {
            // foreach casts each entry to string, so a non-string entry in the JSON array throws
            // InvalidCastException.
            foreach (string t in towers) {
                if (!DataManager.Instance.OwnsTower(t)) {
                    unlockedTowers.Add(t);
                }
            }
        }
        LevelManager.Instance.TowersAwardedOnComplete = unlockedTowers;
        if (enemies != null) {
            object[] enemyArr = enemies.ToArray();
            foreach (string e in enemyArr) {
                DataManager.Instance.AddEnemy(e);
            }
        }
    }

	private IEnumerator Load() {
        AudioController.Instance.ClearCachedSounds();
		FortressGameManager.Instance.CurrentGameType = SkyVuEngine.Core.Enums.GameType.Campaign;
        FortressGameManager.Instance.CurrentGameMode = SkyVuEngine.Core.Enums.GameMode.Campaign;
		Resources.UnloadUnusedAssets();
		FortressGameManager.Instance.IsReady = false;
		FortressGameManager.Instance.IsStarted = false;
		FortressGameManager.Instance.IsGameEnded = false;
		// WaitForSeconds below runs on scaled time, so a scale left at 0 or a sped-up value would
		// stall or shorten the loading waits.
		Time.timeScale = 1;
        if(_spawner != null)
            GameObject.Destroy(_spawner);
		if(_levelManager != null)
			GameObject.Destroy(_levelManager);
		// Unity defers Destroy, so waiting a frame lets the old spawner and level manager go
		// before their replacements are instantiated.
		yield return new WaitForEndOfFrame();
		// Lanes, spawner and the campaign data are Immediate priority in the profile, so they are
		// available once this flag turns true.
		while(!ResourceManager.Instance.IsImmediateDone) {
			yield return new WaitForEndOfFrame();
		}

		// Debug switch that gives the player every value of the TowerName enum as an owned tower.
		if(FortressGameManager.Instance.UnlockTowersDebug) {
            System.Array towerNames = Enum.GetValues(typeof(TowerName));
            foreach (object name in towerNames) {
                DataManager.Instance.AddTower(name.ToString());
            }
		}
        int campaignNumber = CampaignManager.Instance.CurrentCampaign;
        int levelNumber = CampaignManager.Instance.CurrentLevel;
		// For campaign 2 level 5 this reads file and section "Campaign2" with entry "Level 5".
		Hashtable levelData = ReadFromJson.GetLevelData("Campaign" + campaignNumber,
            "Campaign" + campaignNumber, "Level " + levelNumber);

        var enemies = levelData["enemies"] as System.Collections.ArrayList;
        var recommended = levelData["recommended"] as System.Collections.ArrayList;
        if (recommended != null) {
            // Keeps at most two recommendations: three entries give a two-slot array and the third
            // is ignored. An empty list gives an empty array, and a non-string entry becomes null
            // through the as cast.
            CampaignManager.Instance.RecommendedTowers = new string[Mathf.Clamp(recommended.Count, 0, 2)];
            for (int i = 0; i < CampaignManager.Instance.RecommendedTowers.Length; ++i) {
                CampaignManager.Instance.RecommendedTowers[i] = recommended[i] as string;
            }
        }
        // Unlike LoadLevelTowers, this step needs the level entry to contain an "enemies" list.
        string[] enemyNames = new string[enemies.Count];
        for (int i = 0; i < enemyNames.Length; i++)
            enemyNames[i] = enemies[i] as string;
        
        
        //Pre game hero pop up
        GameObject campaignCam = CameraManager.MainCamera.gameObject;
        tk2dCamera camera2DTk = campaignCam.GetComponent<tk2dCamera>();
        // Campaign 1 levels 1 and 2 show the hero popup instead of the sign menu with the enemy
        // list, and on that path the loading screen is not disabled here.
        if (CampaignManager.Instance.CurrentCampaign == 1 && (CampaignManager.Instance.CurrentLevel == 1 ||
            CampaignManager.Instance.CurrentLevel == 2)) {


            GameObject pregameObject = Instantiate(Resources.Load("PreGameHeroMenu")) as GameObject;
            pregameObject.transform.parent = camera2DTk.GetComponentInChildren<tk2dCameraAnchor>().transform;
            pregameObject.transform.position = new Vector3(0.0f, 0.0f, -2.0f);
        }
        else {
            // Tops the loading screen up to four seconds on screen: after 1.5 s shown it waits 2.5
            // s, and after 5 s it waits 0.
            yield return new WaitForSeconds(Mathf.Clamp(4.0f - LoadingMenuController.Instance.TimeDisplayed, 0.0f, 4.0f)); 
            LoadingMenuController.Instance.Disable();
            GameObject pregame = Instantiate(Resources.Load("PregameSignMenu")) as GameObject;
            pregame.transform.parent = camera2DTk.GetComponentInChildren<tk2dCameraAnchor>().transform;
            pregame.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            pregame.GetComponent<PregameSignMenu>().SetEnemies(enemyNames);
        }

        
        
        // Resumes only after other code sets IsReady. The flag is then cleared again so it starts
        // false for the next wait.
        while(!FortressGameManager.Instance.IsReady) {
			yield return new WaitForEndOfFrame();
		}
		FortressGameManager.Instance.IsReady = false;
        LoadingMenuController.Instance.Enable();
		GUIController.GetActiveController().isActive = false;
		// Unity's == null is also true for a destroyed object, so the camera is fetched again if
		// it went away during the menu.
		if(campaignCam == null)
			campaignCam = CameraManager.MainCamera.gameObject;
		if(_isFirstLoad) {
			yield return new WaitForEndOfFrame();
            GameObject lanesGM = Instantiate(ResourceManager.Instance.GetObject("Lanes")) as GameObject;
            lanesGM.transform.parent = campaignCam.transform;
            lanesGM.name = "Lanes";
        }
		
        _spawner = Instantiate(ResourceManager.Instance.GetObject("Spawner")) as GameObject;
        _spawner.transform.parent = campaignCam.transform;
        _spawner.name = "Spawner"; 
		// The map and the level managers are High priority in the profile, so they are fetched
		// only after this flag turns true.
		while(!ResourceManager.Instance.IsHighDone) {
			yield return new WaitForEndOfFrame();
		}
		
		if (_isFirstLoad) {
            _map = Instantiate(ResourceManager.Instance.GetObject("Map")) as GameObject;
            _map.transform.parent = campaignCam.transform;
            _map.name = "Map";
        }

		yield return new WaitForEndOfFrame();
        // The prefab name follows the campaign number, for example "LevelManager3" for campaign 3.
        _levelManager = Instantiate(ResourceManager.Instance.GetObject("LevelManager" + CampaignManager.Instance.CurrentCampaign)) as GameObject;
        _levelManager.transform.parent = campaignCam.transform;
        _levelManager.name = "LevelManager";
		
		yield return null;
		// Reads the same level entry again and passes it to LoadLevelTowers.
		object[] data = new object[] { ReadFromJson.GetLevelData("Campaign" + CampaignManager.Instance.CurrentCampaign,
            "Campaign" + CampaignManager.Instance.CurrentCampaign, "Level " + CampaignManager.Instance.CurrentLevel) };
		LoadLevelTowers(data[0] as Hashtable);
        // Fortress level picks the prefab and a level within it. 0–5 keep Fortress01 unchanged,
        // 6–11 give Fortress02 with 0–5, and so on, so 14 becomes Fortress03 level 2. Values
        // outside the listed ranges, such as 24 or 31–34, keep Fortress01 and the unshifted
        // number.
        string fortressPrefab = "Fortress01";
        int fortLevel = DataManager.Instance.FortressLevel;
        if(fortLevel >= 6 && fortLevel <= 11) {
            fortLevel -= 6;
            fortressPrefab = "Fortress02";
        } else if(fortLevel >= 12 && fortLevel <= 17) {
            fortLevel -= 12;
            fortressPrefab = "Fortress03";
        } else if(fortLevel >= 18 && fortLevel <= 23) {
            fortLevel -= 18;
            fortressPrefab = "Fortress04";
        } else if(fortLevel >= 25 && fortLevel <= 30) {
            fortressPrefab = "Fortress05";
            fortLevel -= 25;
        } else if(fortLevel >= 35 && fortLevel <= 40) {
            fortressPrefab = "Fortress06";
            fortLevel -= 35;
        }
        // Spawns five fortresses through Photon at x=100, from y=500 down to y=140 in steps of 90,
        // with z going from 0.99 to 0.95. Each carries the name "fortress0" to "fortress4", a
        // side, a network time half a second ahead and the shifted level. With the mode set to
        // Campaign at the top, the side resolves to "EnemyLeft".
        for(int i = 0; i < 5; ++i) {
            object[] fdata = new object[] { "fortress" + i.ToString(), (FortressGameManager.Instance.CurrentGameMode != SkyVuEngine.Core.Enums.GameMode.Multiplayer || FortressGameManager.Instance.MyNumber == 1) ? ("EnemyLeft") : ("EnemyRight"), PhotonNetwork.time + 0.5, fortLevel};
            PhotonNetwork.Instantiate(fortressPrefab, new Vector3(100, 500 + i * -90, 1.0f - (i + 1) / 100f),
                Quaternion.identity, 0, fdata);
        }
		while(!ResourceManager.Instance.IsLowDone) {
			yield return new WaitForEndOfFrame();
		}

        // A theme is started only when the level manager names one.
        String musicName = LevelManager.Instance.MusicName;
        if (musicName.Length > 0) {
            AudioController.Instance.ThemeLoadAndPlay(LevelManager.Instance.MusicName);
        }
     
        // Same four-second minimum for the loading screen, measured again against its current
        // display time.
        yield return new WaitForSeconds(Mathf.Clamp(4.0f - LoadingMenuController.Instance.TimeDisplayed, 0.0f, 4.0f)); 
        LoadIsComplete = true;
        // From here on, reloads skip creating the lanes and map.
        _isFirstLoad = false;
	}
}
