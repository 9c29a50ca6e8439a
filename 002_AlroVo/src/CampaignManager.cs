/*
 * Coordinates starting campaign levels as a lazily created singleton that keeps the current
 * campaign and level in DataManager. LoadAndStartLevel reloads the campaign scene when forced or
 * when the campaign changes, saves progress and starts the LoadAndStart coroutine. LoadAndStart
 * waits for the scene, clears the previous level's objects, runs a CampaignLoader to completion
 * and instantiates a networked Level from JSON data. It then raises LoadLevelEvent and marks the
 * game ready and started. The static _levelIsLoaded flag is cleared before a scene load and set by
 * OnLevelWasLoaded, which is how the coroutine knows the scene has arrived.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CampaignManager : MonoBehaviour
{
	private static CampaignManager _instance = null;
	public delegate void LoadLevelDelegate (int levelNumber);
	/// <summary>
	/// Backing delegate for LoadLevelEvent, invoked with the level number once the level object
	/// exists.
	/// </summary>
	LoadLevelDelegate _loadLevel;
	public event LoadLevelDelegate LoadLevelEvent {
		add {
			_loadLevel += value;
		}
		remove {
			_loadLevel -= value;
		}
	}

	int _campaign2Price = 100;
	int _campaign3Price = 100;

	/// <summary>
	/// Falls back to the assigned price, 100 gas by default, when item 2 is absent from GameItemDictionary.
	/// </summary>
	public int Campaign2Price {
		get {
			if (DataManager.Instance.GameItemDictionary.ContainsKey (2)) {
				var campaignObject = DataManager.Instance.GameItemDictionary [2];
				return campaignObject.GasCost;
			} else {
				return _campaign2Price;
			}
		}
		// The setter stores the price used when item 2 is absent.
		set {
			_campaign2Price = value;
		}
	}

	/// <summary>
	/// Uses the same fallback rule as Campaign2Price, reading game item 3.
	/// </summary>
	public int Campaign3Price {
		get {
			if (DataManager.Instance.GameItemDictionary.ContainsKey (3)) {
				var campaignObject = DataManager.Instance.GameItemDictionary [3];
				return campaignObject.GasCost;
			} else {
				return _campaign3Price;
			}
		}
		set {
			_campaign3Price = value;
		}
	}

	/// <summary>
	/// True only for campaign 1 levels 1 and 2, and for level 1 of campaigns 2 and 3.
	/// </summary>
	public bool PreselectedHeroLevel {
		get {
			if (CurrentCampaign == 1) {
				if(CurrentLevel == 1 || CurrentLevel == 2) {
					return true;
				}
			}
			if (CurrentCampaign == 2 && CurrentLevel == 1) {
				return true;
			}
			if (CurrentCampaign == 3 && CurrentLevel == 1) {
				return true;
			}
			return false;
		}
	}

	public int CurrentCampaign {
		get { return DataManager.Instance.CurrentCampaign; }
		set { DataManager.Instance.CurrentCampaign = value; }
	}

	public int CurrentLevel {
		get { return DataManager.Instance.CurrentLevel; }
		set {
			DataManager.Instance.CurrentLevel = value;
			// Every level change clears the recommended towers to an empty array.
			RecommendedTowers = new string[0];
		}
	}

	public int NumberOfLevels {
		get { return _numberOfLevels; }
	}
	[SerializeField] int _numberOfLevels;
	[SerializeField] int _numberOfCampaigns;

	public string[] RecommendedTowers { get; set; }

	public static CampaignManager Instance {
		get {
			if (_instance == null) {
				// Creates the manager from the "CampaignManager" Resources prefab on first access;
				// GetInstanceIfExists returns the current value without creating one.
				_instance = (Instantiate (Resources.Load ("CampaignManager")) as GameObject).GetComponent<CampaignManager> ();
			}
			return _instance;
		}
	}

	public static CampaignManager GetInstanceIfExists ()
	{
		return _instance;
	}

	public void LoadAndStartNextLevel (bool shouldForceSceneReload)
	{
		// With 10 levels, level 10 of campaign 1 and 3 campaigns, this moves to campaign 2 level 1
		// with a forced scene reload; at the last level of the last campaign nothing happens.
		if (CurrentLevel < _numberOfLevels) {
			LoadAndStartLevel (_instance.CurrentLevel + 1, shouldForceSceneReload, false);
		} else if (CurrentCampaign + 1 <= _numberOfCampaigns) {
			CurrentCampaign++;
			LoadAndStartLevel (1, true, false);
		}
	}

	public void LoadAndStartCurrentLevel (bool shouldForceSceneReload, bool isEndless)
	{
		LoadAndStartLevel (_instance.CurrentLevel, _instance.CurrentCampaign, shouldForceSceneReload, isEndless);
	}

	public void LoadAndStartLevel (int levelNumber, bool shouldForceSceneReload, bool isEndless)
	{
		LoadAndStartLevel (levelNumber, _instance.CurrentCampaign, shouldForceSceneReload, isEndless);
	}

	public void LoadAndStartLevel (int levelNumber, int campaignNumber, bool shouldForceSceneReload, bool isEndless)
	{
		// Computed before CurrentCampaign is updated, so the comparison uses the old campaign.
		bool loadNewCampaignScene = shouldForceSceneReload || campaignNumber != _instance.CurrentCampaign;

		if (loadNewCampaignScene) {
			_levelIsLoaded = false;
			switch (campaignNumber) {
			case 1:
				Application.LoadLevel ("Campaign1");
				break;
			case 2:
				Application.LoadLevel ("Campaign2");
				break;
			case 3:
				Application.LoadLevel ("Campaign3");
				break;
			}
		}
		// Level and campaign are stored before saving so the saved data holds the new position.
		CurrentLevel = levelNumber;
		CurrentCampaign = campaignNumber;
		DataManager.Instance.SaveDataLocally ();

		if (loadNewCampaignScene) {
			ProfileLoader.Instance.LoadCampaignProfile (campaignNumber);
		}

		_instance.StartCoroutine (LoadAndStart (levelNumber, isEndless));
	}

	public static void UnloadCurrentLevel ()
	{
		FortressGameManager.Instance.IsReady = false;
		if (_instance != null) {
			_instance.RemoveObjects ();
		}
	}

	private static bool _levelIsLoaded = false;
	void OnLevelWasLoaded (int level)
	{
		_levelIsLoaded = true;
	}

	GameObject _level;
	IEnumerator LoadAndStart (int levelNumber, bool isEndless)
	{
		MatchMaking.Instance.SinglePlayerStarted ();

		// In Photon offline mode the coroutine goes on without waiting for the scene load.
		while (!_levelIsLoaded && !PhotonNetwork.offlineMode) {
			yield return null;
		}

		RemoveObjects ();

		CampaignLoader loader = gameObject.AddComponent<CampaignLoader> ();
		while (!loader.LoadIsComplete) {
			yield return null;
		}
		Destroy (loader);

		while (LevelManager.Instance == null) {
			yield return null;
		}
		// Removes any level LevelManager still holds before building the new one.
		if (LevelManager.Instance.CurrentLevel != null) {
			PhotonNetwork.Destroy (LevelManager.Instance.CurrentLevel.gameObject);
		}

		// For campaign 2 level 3 this requests GetLevelData("Campaign2", "Campaign2", "Level 3"),
		// which is passed as the Level's instantiation data.
		var data = new object[]{ 
			ReadFromJson.GetLevelData (("Campaign" + CurrentCampaign), ("Campaign" + CurrentCampaign), ("Level " + CurrentLevel))
		};

		if (_level != null) {
			PhotonNetwork.Destroy (_level.gameObject);
		}
		_level = PhotonNetwork.Instantiate ("Level", transform.position, Quaternion.identity, 0, data);
		_level.GetComponent<Level> ().IsEndless = isEndless;
		// Setting IsEndless before WaitForPopulate runs means the Level has its mode when
		// LevelManager starts it at end of frame.
		StartCoroutine (WaitForPopulate (_level.GetComponent<Level> ()));


		if (_loadLevel != null) {
			_loadLevel (levelNumber);
		}
		// Waits one frame before enabling the GUI and marking the game ready and started.
		yield return null;
		GUIController.GetActiveController().isActive = true;
		FortressGameManager.Instance.IsReady = true;
		FortressGameManager.Instance.IsStarted = true;
		LoadingMenuController.Instance.Disable();
	}

	IEnumerator WaitForPopulate (Level level)
	{
		yield return new WaitForEndOfFrame ();
		LevelManager.Instance.CurrentLevel = level;
		StartCoroutine (LevelManager.Instance.StartLevel ());
	}

	/// <summary>
	/// Moves to level 1 of the next campaign with a forced reload, or loads IntroScene after the
	/// last campaign.
	/// </summary>
	void CampaignOver ()
	{
		if (CurrentCampaign < _numberOfCampaigns) {
			RemoveObjects ();
			CurrentCampaign++;
			CurrentLevel = 1;
			ProfileLoader.Instance.LoadCampaignProfile ();
			LoadAndStartCurrentLevel (true, false);
		} else {
			Application.LoadLevel ("IntroScene");
		}
	}

	/// <summary>
	/// Finds the previous level's scene objects by name, so objects named differently are left in
	/// place.
	/// </summary>
	void RemoveObjects ()
	{
		Destroy (GameObject.Find ("Background"));
		Destroy (GameObject.Find ("LevelManager"));
		Destroy (GameObject.Find ("Spawner"));
		Destroy (GameObject.Find ("Lanes"));
		Destroy (GameObject.Find ("Map"));
		if (GameHUDMenuController.Instance != null) {
			Destroy (GameHUDMenuController.Instance.gameObject);
		}

		CampaignLoader loader = gameObject.GetComponent<CampaignLoader> ();
		if (loader != null) {
			Destroy (loader);
		}
	}

	void OnDestroy ()
	{
		// Clearing the reference lets the next Instance access create a fresh manager.
		_instance = null;
	}
}
