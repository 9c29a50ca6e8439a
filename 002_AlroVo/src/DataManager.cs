/*
 * Keeps the game's saved state in memory as a Unity singleton that survives scene loads, split
 * into three components (game data, options, player data) that Awake creates and later code
 * reaches by fixed list index. Most properties pass straight through to the player component, or
 * read a server setting by short key and fall back to a built-in default when the key is absent or
 * its value does not parse. After Start, a coroutine waits for the network connection and then
 * copies the server's settings over the saved ones. LoadDataFromFile and SaveDataLocally read and
 * write the whole set to one file, and move the sound, music, voice, dialogue and speed options
 * between the options component and GameOptions.Instance. Ownership of towers, enemies and other
 * items is a set of integer label ids, checked against the catalogs in TowerInfo and EnemyInfo.
 */
using System.Collections;
using System.Collections.Generic;
using SkyVu.Common;
using SkyVuEngine.Core.Data;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using ItemsManager = SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager;
using UnityEngine;

public class DataManager : MonoBehaviour
{
	#region Singleton
	/// <summary>
	/// Set by the first Awake and never cleared, so Instance is null until then.
	/// </summary>
	private static DataManager _instance = null;
	#endregion
	

	/// <summary>
	/// The container that loads and saves all three components together; the three fields below
	/// point at its entries.
	/// </summary>
	private LocalPersistantData _localGameData;
	private GameDataComponent _gameData;
	private PlayerDataComponent _playerData;
	private GameOptionsComponent _gameOptionsData;

	/// <summary>
	/// Used as the file name in debug builds; the serialized value from the inspector replaces this
	/// default.
	/// </summary>
	[SerializeField]
	private string _dataName = "bbf.db";

	/// <summary>
	/// Used as the file name in non-debug builds, so debug and release saves never share a file.
	/// </summary>
	private string _productionDataName = "BBFPlayerData.db";

	/// <summary>
	/// Starts true; cleared through CanGenerateAccount and set back to true by
	/// CreateNewAccountCooldown after 60 seconds.
	/// </summary>
	private bool _canGenerateAccount = true;

	/// <summary>
	/// Set only at the end of LoadDataFromFile, including after it falls back to defaults; any
	/// exception other than IOException leaves it false.
	/// </summary>
	public bool HasLoaded { get; private set; }

	#region Properties for game data file
	public List<string> Avatars   
	{
		get { return _playerData.Avatars; }
		set { _playerData.Avatars = value; }
	}

	public string CurrentAvatar
	{
		get { return _playerData.CurrentAvatar;}
		set { _playerData.CurrentAvatar = value; }
	}

	/// <summary>
	/// Stored as ownership of the Campaign3 tower rather than as a flag, so assigning false does
	/// nothing and never removes the tower.
	/// </summary>
	public bool Campaign3Unlocked
	{
		get { return OwnsTower(TowerName.Campaign3); }
		set { if (value) AddTower(TowerName.Campaign3); }
	}

    public int WinStreak
    {
        get { return _playerData.WinStreak;}
        set { _playerData.WinStreak = value; }
    }

	public int Wins
	{
		get { return _playerData.Wins;}
		set { _playerData.Wins = value; }
	}

	public int Losses
	{
		get { return _playerData.Losses;}
		set { _playerData.Losses = value; }
	}

    public string PlayerCampaignProgressString
    {
        get { return _playerData.CampaignProgressString; }
    }

    /// <summary>
    /// Merges a progress string into LevelProgress one character per level, and only ever raises a
    /// level's value. The loop stops at the shorter of the string and the list, so extra characters
    /// or extra levels are left alone. A character that does not parse is skipped. Example: with
    /// stored [1, 3, 0] and a string whose characters parse to 3, 2 and 2, the result is [3, 3, 2],
    /// because index 1 keeps its higher 3.
    /// </summary>
    public void PopulateCampaignProgress(string progressString)
    {
        for (int i = 0; i < progressString.Length && i < _playerData.LevelProgress.Count; ++i)
        {
			int? level = Parsers.ParseInt(progressString[i]);

            if (level.HasValue && _playerData.LevelProgress[i] < level.Value)
            {
                _playerData.LevelProgress[i] = level.Value;
            }
        }
    }
	#endregion


	#region Properies for game data which comes from the server
    public string NewsFeed
    {
        get
        {
            // Server settings live in _gameData.GameSettings, keyed by label; until
            // GetGameSettingsRoutine has run, only saved entries are present, so the default below
            // is returned.
            if (_gameData.GameSettings.ContainsKey("nws"))
            {
				return _gameData.GameSettings["nws"].Value;
            }
            return "Welcome to Battle Bears Fortress 1.0!";
        }
    }

	public bool ShowNativeX
	{
		get
		{
			// Only the exact string "false" turns this off; a missing key or any other value,
			// including "False", gives true.
			if (_gameData.GameSettings.ContainsKey("w3i") && _gameData.GameSettings["w3i"].Value == "false")
			{
				return false;
			}
			return true;
		}
	}

    public string EmailShareSubject
    {
        get
        {
            if (_gameData.GameSettings.ContainsKey("em0"))
            {
                return _gameData.GameSettings["em0"].Value;
            }
            return "Battle Bears Fortress!";
        }
    }
    public string EmailShareMessage
    {
        get
        {
            if (_gameData.GameSettings.ContainsKey("em1"))
            {
                return _gameData.GameSettings["em1"].Value;
            }
            return "Check out Battle Bears Fortress!";
        }
    }

    public string FacebookShareMessage
	{
		get
		{
            if (_gameData.GameSettings.ContainsKey("fb1"))
            {
                return _gameData.GameSettings["fb1"].Value;
            }
            return "Look at this score I got!\n\nCheck out the battlebears site at \nhttp://www.game-site.example";
		}
	}

	/// <summary>
	/// An empty string is returned when no setting exists; callers can test for that to hide the
	/// link.
	/// </summary>
	public string CustomMainMenuLink
	{
		get
		{
			if (_gameData.GameSettings.ContainsKey("lnk"))
			{
				return _gameData.GameSettings["lnk"].Value;
			}
			return string.Empty;
		}
	}

	public string CustomMainMenuLinkImageURL
	{
		get
		{
			if (_gameData.GameSettings.ContainsKey("lni"))
			{
				return _gameData.GameSettings["lni"].Value;
			}
			return string.Empty;
		}
	}

    /// <summary>
    /// Same pattern as the numeric settings below: key present and Parsers.ParseInt yields a value
    /// gives the server value, otherwise the hard-coded default (3 here). A key holding a
    /// non-numeric value therefore behaves like a missing key.
    /// </summary>
    public int DailyMultiplayerPremiumAward
    {
        get
        {
            if (_gameData.GameSettings.ContainsKey("dr0"))
            {
	            int? value = Parsers.ParseInt(_gameData.GameSettings["dr0"].Value);
	            if (value.HasValue)
	            {
		            return value.Value;
	            }
            }
            return 3;
        }
    }

    /// <summary>
    /// Day counter built as (years since 2000) * 365 + day of year, with no leap days counted.
    /// Example: day 40 of a year 5 past 2000 gives 5 * 365 + 40 = 1865. It is compared with stored
    /// days such as DayOfLastWin and LastDayPlayed.
    /// </summary>
    public int Today
    {
		get { return (System.DateTime.Now.Year - 2000) * 365 + System.DateTime.Now.DayOfYear; }
    }

    public int DayOfLastWin
    {
        get { return _playerData.DayOfLastWin; }
        set { _playerData.DayOfLastWin = value; }
    }

    /// <summary>
    /// Server value for key "fr3", else 5; the getters down to ExperiencePerRepeatedLevel follow
    /// the same parse-or-default rule, each with its own key and default.
    /// </summary>
    public int EndlessFreemiumPerMinute
    {
        get
        {
            if (_gameData.GameSettings.ContainsKey("fr3"))
            {
				int? value = Parsers.ParseInt(_gameData.GameSettings["fr3"].Value);
                if (value.HasValue)
                {
                    return value.Value;
                }
            }
            return 5;
        }
    }

    public int EndlessFreemiumMinuteBonus
    {
        get
        {
            if (_gameData.GameSettings.ContainsKey("fr2"))
            {
				int? value = Parsers.ParseInt(_gameData.GameSettings["fr2"].Value);
                if (value.HasValue)
                {
                    return value.Value;
                }
            }
            return 25;
        }
    }

	public int TutorialRepeatFreemium
	{
		get
		{
			if (_gameData.GameSettings.ContainsKey("fr4"))
			{
				int? value = Parsers.ParseInt(_gameData.GameSettings["fr4"].Value);
				if (value.HasValue)
				{
					return value.Value;
				}
			}
			// Shares the default of 25 with EndlessFreemiumMinuteBonus but reads its own key.
			return 25; 
		}
	}

	public int MultiplayerFreemiumWin
	{
		get 
		{
			if (_gameData.GameSettings.ContainsKey("fr5"))
			{
				int? value = Parsers.ParseInt(_gameData.GameSettings["fr5"].Value);
				if (value.HasValue)
				{
					return value.Value;
				}
			}
			return 150;
		}
	}


	public int MultiplayerFreemiumLoss
	{
		get 
		{
			if (_gameData.GameSettings.ContainsKey("fr6"))
			{
				int? value = Parsers.ParseInt(_gameData.GameSettings["fr6"].Value);
				if (value.HasValue)
				{
					return value.Value;
				}
			}
			return 50;
		}
	}

    public int RepeatMultiplayerPremiumAward
    {
        get
        {
            if (_gameData.GameSettings.ContainsKey("dr1"))
            {
				int? value = Parsers.ParseInt(_gameData.GameSettings["dr1"].Value);
                if (value.HasValue)
                {
                    return value.Value;
                }
            }
            return 2;
        }
    }

	public int PremiumPerCampaignLevel
	{
		get
		{
			if (_gameData.GameSettings.ContainsKey("pr0"))
			{
				int? value = Parsers.ParseInt(_gameData.GameSettings["pr0"].Value);
				if (value.HasValue)
				{
					return value.Value;
				}
			}
			return 2;
		}
	}

	public int FreemiumPerCampaignLevel
	{
		get
		{
			if (_gameData.GameSettings.ContainsKey("fr0"))
			{
				int? value = Parsers.ParseInt(_gameData.GameSettings["fr0"].Value);
				if (value.HasValue)
				{
					return value.Value;
				}
			}
			return 150;
		}
	}

	public int PremiumPerRepeatedLevel
	{
		get
		{
			if (_gameData.GameSettings.ContainsKey("pr1"))
			{
				int? value = Parsers.ParseInt(_gameData.GameSettings["pr1"].Value);
				if (value.HasValue)
				{
					return value.Value;
				}
			}
			// Default is 0, so without the "pr1" setting repeated levels award no premium
			// currency.
			return 0;
		}
	}

	public int FreemiumPerReapeatedLevel
	{
		get
		{
			if (_gameData.GameSettings.ContainsKey("fr1"))
			{
				int? value = Parsers.ParseInt(_gameData.GameSettings["fr1"].Value);
				if (value.HasValue)
				{
					return value.Value;
				}
			}
			return 100;
		}
	}

	/// <summary>
	/// Direct reference to the game component's dictionary; the setter replaces it wholesale.
	/// </summary>
	public Dictionary<string, IapPackageEntity> IAPDictionary
	{
		get { return _gameData.IAPDictionary; }
		set { _gameData.IAPDictionary = value; }
	}

	public int ExperiencePerCampaignLevel
	{
		get
		{
			if (_gameData.GameSettings.ContainsKey("xp0"))
			{
				int? xp = Parsers.ParseInt(_gameData.GameSettings["xp0"].Value);
				if (xp.HasValue)
				{
					return xp.Value;
				}
			}
			return 250;
		}
	}

	public int ExperiencePerRepeatedLevel
	{
		get
		{
			if (_gameData.GameSettings.ContainsKey("xp1"))
			{
				int? xp = Parsers.ParseInt(_gameData.GameSettings["xp1"].Value);
				if (xp.HasValue)
				{
					return xp.Value;
				}
			}
			return 50;
		}
	}
	#endregion

	#region Campaign player game data saveable fields
	public int LastDayPlayed
	{
		get { return _playerData.LastDayPlayed; }
		set { _playerData.LastDayPlayed = value; }
	}

	public string UserSelectedName
	{
		get { return _playerData.UserSelectedName;}
		set { _playerData.UserSelectedName = value; }
	}

	public int PlayerRank
	{
		get { return _playerData.PlayerRank; }
		set { _playerData.PlayerRank = value; }
	}

    public Dictionary<int, ItemsManager.GameItem> GameItemDictionary
    {
        get { return _gameData.GameItemDictionary; }
        set { _gameData.GameItemDictionary = value; }
    }
	public int CurrentLevel
	{ 
		get { return _playerData.CurrentLevel; }
		set { _playerData.CurrentLevel = value; }
	}

	public int CurrentCampaign 
	{
		get { return _playerData.CurrentCampaign; }
		set { _playerData.CurrentCampaign = value; }
	}

	public List<int> LevelProgress
	{
		get { return _playerData.LevelProgress; }
		set { _playerData.LevelProgress = value; }
	}

	public int ConsumableGrenade
	{
        get { return _playerData.ConsumableGrenades; }
        set { _playerData.ConsumableGrenades = value; }
	}

    public List<string> PlayerAchievements
    {
        get { return _playerData.Achievements;}
        set { _playerData.Achievements = value; }
    }

    public int ConsumableCooldown
    {
        get { return _playerData.ConsumableCooldown; }
        set { _playerData.ConsumableCooldown = value; }
    }

    public int ConsumableFreeze
    {
        get { return _playerData.ConsumableFreeze; }
        set { _playerData.ConsumableFreeze = value; }
    }

    /// <summary>
    /// Looks up game item 13 in GameItemDictionary and uses its JouleCost, or 699 when that item is
    /// not in the dictionary.
    /// </summary>
    public int GrenadeFreemiumPrice
    {
        get 
        {
            if (GameItemDictionary.ContainsKey(13))
            {
                return GameItemDictionary[13].JouleCost;
            }

            return 699;
        }
    }

    /// <summary>
    /// Same item 13 as GrenadeFreemiumPrice, using GasCost; 0 when the item is missing.
    /// </summary>
    public int GrenadePremiumPrice
    {
        get
        {
            if (GameItemDictionary.ContainsKey(13))
            {
                return GameItemDictionary[13].GasCost;
            }

            return 0;
        }
    }

	/// <summary>
	/// Set to null by ClearUserData, so readers of this property can get null after a reset.
	/// </summary>
	public Dictionary<TowerName, List<int>> SavedUpgradeData
	{
		get { return _playerData.SavedUpgradeData; }
		set { _playerData.SavedUpgradeData = value; }
	}
	#endregion

	#region Campaign level properties with changable fields
	public int Freemium
	{
		get { return _playerData.Freemium; }
		set { _playerData.Freemium = value; }
	}

	public int Premium 
	{
		get { return _playerData.Premium; }
		set { _playerData.Premium = value; }
	}

    /// <summary>
    /// Not saved and not in any component: it holds currency waiting to be credited, and
    /// ApplyOfferCurrencyRoutine moves it into Premium once the economy update succeeds.
    /// </summary>
    public int OfferPremium { get; set; }
    public int OfferFreemium { get; set; }

	public int Experience
	{
		get { return _playerData.Experience; }
		set { _playerData.Experience = value; }
	}

	public int FortressLevel
	{
		get { return _playerData.FortressLevel; }
		set { _playerData.FortressLevel = value; }
	}
	#endregion

	#region Server given values for heartbeat
	/// <summary>
	/// These and the scale values below belong to the game component rather than the player
	/// component, so ClearUserData does not touch them.
	/// </summary>
	public int LastDayNotificationSent1
	{
		get { return _gameData.LastDayNotificationSent1; }
		set { _gameData.LastDayNotificationSent1 = value; }
	}

	public int LastDayNotificationSent2
	{
		get { return _gameData.LastDayNotificationSent2; }
		set { _gameData.LastDayNotificationSent2 = value; }
	}

	public int LastDayNotificationSent3
	{
		get { return _gameData.LastDayNotificationSent3; }
		set { _gameData.LastDayNotificationSent3 = value; }
	}

	public float EnemyScaleInterval
	{
		get { return _gameData.EnemyScaleInterval; }
		set { _gameData.EnemyScaleInterval = value; }
	}

	public float CostScaleInterval
	{
		get { return _gameData.CostScaleInterval; }
		set { _gameData.CostScaleInterval = value; }
	}

	public float BaseEnemyScale
	{
		get { return _gameData.BaseEnemyScale; }
		set { _gameData.BaseEnemyScale = value; }
	}

	public int DayPlayed
	{
		get { return _playerData.DayPlayed; }
		set { _playerData.DayPlayed = value; }
	}

	public float BaseCostScale
	{
		get { return _gameData.BaseCostScale; }
		set { _gameData.BaseCostScale = value; }
	}
    #endregion

	/// <summary>
	/// Setting false while it is currently true (re)starts a 60-second coroutine that sets it back
	/// to true. Setting false again while it is already false does not restart the timer. Setting
	/// true just stores true and leaves any running cooldown to finish.
	/// </summary>
	public bool CanGenerateAccount
	{
		get { return _canGenerateAccount; }
		set
		{
			if (!value && _canGenerateAccount)
			{
				// Stopping by name before starting keeps only one cooldown alive. This matches by
				// string, so it works because the coroutine is also started by string.
				StopCoroutine("CreateNewAccountCooldown");
				StartCoroutine("CreateNewAccountCooldown");
			}
			_canGenerateAccount = value;
		}
	}

	/// <summary>
	/// Called by name from CanGenerateAccount; it writes the field directly, so it does not start
	/// another cooldown.
	/// </summary>
	private IEnumerator CreateNewAccountCooldown()
	{
		yield return new WaitForSeconds(60.0f);

		_canGenerateAccount = true;
	}

	public bool GrenadeTutorialDone
	{
		get { return _playerData.GrenadeUsed; }
		set { _playerData.GrenadeUsed = value; }
	}

    public bool SuccessfullyUpdatedEconomy
    {
        get { return _playerData.SuccessfullyUpdatedEconomy; }
        set { _playerData.SuccessfullyUpdatedEconomy = value;}
    }

    public bool SuccessfullyUpdatedCustomData
    {
        get { return _playerData.SuccessfullyUpdatedCustomData; }
        set { _playerData.SuccessfullyUpdatedCustomData = value; }
    }

	/// <summary>
	/// Only the four listed heroes have a stored count; any other HeroType gets 0.
	/// </summary>
	public int GetHeroWins(HeroType hero)
	{
		int num = 0;

		switch (hero)
		{
			case HeroType.Riggs:
				num = _playerData.RiggsWins;
				break;
			case HeroType.Oliver:
				num = _playerData.OliverWins;
				break;
			case HeroType.Graham:
				num = _playerData.GrahamWins;
				break;
			case HeroType.Tillman:
				num = _playerData.TillmanWins;
				break;
		}
		return num;
	}

	/// <summary>
	/// Assigning a count for a HeroType not listed has no effect.
	/// </summary>
	public void SetHeroWins(HeroType hero, int num)
	{
		switch (hero)
		{
			case HeroType.Riggs:
				_playerData.RiggsWins = num;
				break;
			case HeroType.Oliver:
				_playerData.OliverWins = num;
				break;
			case HeroType.Graham:
				_playerData.GrahamWins = num;
				break;
			case HeroType.Tillman:
				_playerData.TillmanWins = num;
				break;
		}
	}

	public string Cat
	{
		get { return _playerData.Cat; }
		set
		{
			_playerData.Cat = value;
		}
	}


	public static DataManager Instance
	{
		get
        {
	        return _instance;
        }
	}

	// DATA MANAGER FUNCTIONAL METHODS
	
	#region Monobehaviour implementaion
    
    private void Awake()
	{
		// The first instance becomes the singleton; a later duplicate destroys its own GameObject.
		if (_instance == null)
		{
			_instance = this;
		}
		else
		{
			Destroy(gameObject);
		}


		DontDestroyOnLoad(gameObject);
		
		// The three components must be added in this order: the casts below, SetDefaultValues and
		// the tower and enemy getters reach them by index 0, 1 and 2. Reordering would make those
		// casts throw InvalidCastException.
		_localGameData = new LocalPersistantData();

		_localGameData.DataComponents.Add(new GameDataComponent());
		_localGameData.DataComponents.Add(new GameOptionsComponent());
		_localGameData.DataComponents.Add(new PlayerDataComponent());

		_gameData = (GameDataComponent)_localGameData.DataComponents[0];
		_gameOptionsData = (GameOptionsComponent)_localGameData.DataComponents[1];
		_playerData = (PlayerDataComponent)_localGameData.DataComponents[2];

        // Goes through the property; with the field already true, no cooldown coroutine starts.
        CanGenerateAccount = true;
    }

	/// <summary>
	/// The coroutine runs for the life of this object; it is also started on a duplicate before
	/// that duplicate is destroyed.
	/// </summary>
	private void Start()
	{
		StartCoroutine(GetGameSettingsRoutine());
	}

	/// <summary>
	/// Once the player is logged in to the game network, keeps the network's game settings by
	/// label, in place of the saved ones.
	/// </summary>
	private IEnumerator GetGameSettingsRoutine()
	{
		// Polls every half second until FortressGameManager exists and reports a connection.
		while (FortressGameManager.Instance == null || !FortressGameManager.Instance.IsConnected)
		{
			yield return new WaitForSeconds(0.5f);
		}

		List<GameSettingEntity> settings = null;
		// GetGameSettings returns false while the request is still pending, so it is polled every
		// 0.2 seconds until it answers.
		while (!FortressGameManager.Instance.SettingsManager.GetGameSettings(ref settings))
		{
			yield return new WaitForSeconds(0.2f);
		}

		if (settings != null)
		{
			foreach (GameSettingEntity setting in settings)
			{
				// Assigning by label adds new keys and overwrites saved ones; saved settings the
				// server did not send are kept.
				_gameData.GameSettings[setting.LabelName] = setting;
			}
		}
	}
	#endregion

	#region Saving and loading data
	/// <summary>
	/// Writes every component to one file. The folder is the Personal folder's Documents on iPhone
	/// and Application.persistentDataPath elsewhere, with the build-dependent file name appended.
	/// LoadDataFromFile builds the path in exactly the same way, so the two must be changed
	/// together or a load will no longer find what was saved.
	/// </summary>
	public void SaveDataLocally()
	{
        string OS_SavePath;
        string firstpath = string.Empty;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            firstpath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Documents");
        }
        else
        {
            firstpath = Application.persistentDataPath + "/";
        }
        OS_SavePath = firstpath;


		string dataName = OS_SavePath;
		if (Debug.isDebugBuild)
		{
			dataName += _dataName;
		}
		else
		{
			dataName += _productionDataName;
		}

		// Copies the live options into the options component first, so the file holds the current
		// options. This needs GameOptions.Instance to exist at this point.
		SaveGameOptions();

		_localGameData.SaveData(dataName, DataType.Player);
	}

	/// <summary>
	/// Resets the options component to music, sound, dialogue and voice on with speed 0, stamps
	/// LastDayPlayed with Today, and writes the result to the given file. Player fields other than
	/// LastDayPlayed keep whatever values they have in memory.
	/// </summary>
	public void SetDefaultValues(string filename)
	{
		GameOptionsComponent optionsComponent = (GameOptionsComponent)_localGameData.DataComponents[1];
		optionsComponent.Music = true;
		optionsComponent.Sound = true;
		optionsComponent.Speed = 0;
		optionsComponent.Dialogue = true;
		optionsComponent.Voice = true;
		// Reads Today through the singleton, so Instance must already be set.
		_playerData.LastDayPlayed = DataManager.Instance.Today;

		_localGameData.SaveData(filename, DataType.Player);
	}

	public void LoadUpgradeDataString(string dat)
	{
		_playerData.LoadUpgradeDataString(dat);
	}

	public string WriteUpgradeDataString(Dictionary<TowerName,List<int>> saveData)
	{
		return _playerData.WriteUpgradeDataString(saveData);
	}

	/// <summary>
	/// Loads the save file into the three components. If the file cannot be read (IOException),
	/// defaults are written to that same path. Either way the options are pushed to GameOptions and
	/// HasLoaded becomes true.
	/// </summary>
	public void LoadDataFromFile()
	{
		string OS_SavePath;
        string firstpath = string.Empty;
      
	    if (Application.platform == RuntimePlatform.IPhonePlayer)
	    {
            firstpath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Documents");
        }
	    else
	    {
		    firstpath = Application.persistentDataPath + "/";
	    }

        OS_SavePath = firstpath;

		string dataName = OS_SavePath;
		if (Debug.isDebugBuild)
		{
			dataName += _dataName;
		}
		else
		{
			dataName += _productionDataName;
		}

		try
		{
			_localGameData.LoadData(dataName, DataType.Player);
		}
		catch (System.IO.IOException e)
		{
			if (e == null)
			{
				Debug.Log(e.ToString());
			}
			// Creates the file with default options, so the next load reads it instead of failing
			// again.
			SetDefaultValues(dataName);
		}

		LoadGameOptions();

		HasLoaded = true;
	}
	#endregion

	#region Applying offer deltas
    public void ApplyOfferCurrency()
    {
        StartCoroutine(ApplyOfferCurrencyRoutine());
    }
	
	/// <summary>
	/// Credits pending offer currency only after a successful economy update. The pending amounts
	/// are copied and zeroed first, so offers that arrive during the wait build up separately.
	/// </summary>
	private IEnumerator ApplyOfferCurrencyRoutine()
	{
		if (OfferPremium == 0 && OfferFreemium == 0)
		{
			yield break;
		}

		int currentOfferPremium = OfferPremium;
		int currentOfferFreemium = OfferFreemium;

		OfferPremium = 0;
        OfferFreemium = 0;

        // Waits out any economy update already running before starting a new one.
        while (LoginManager.Instance.IsUpdatingEconomy)
        {
            yield return null;
        }

        LoginManager.Instance.UpdateEconomy(false);

        // Skips one frame so that IsUpdatingEconomy can report the update just started before the
        // wait loop checks it.
        yield return null;

        while (LoginManager.Instance.IsUpdatingEconomy)
        {
            yield return null;
        }

        if (SuccessfullyUpdatedEconomy)
        {
            Premium += currentOfferPremium;
            Freemium += currentOfferFreemium;
        }
        else
        {
            // On failure the amounts are added back rather than assigned, keeping anything that
            // arrived meanwhile. Example: 5 pending, 3 more arrive during the update, the update
            // fails, and OfferPremium ends at 8 for the next ApplyOfferCurrency call.
            OfferPremium += currentOfferPremium;
            OfferFreemium += currentOfferFreemium;
        }
	}
	#endregion

	#region Load user info
	/// <summary>
	/// Builds a new UserEntity from the stored gamer tag, category and user id; Category fills the
	/// entity's Catalog field, the reverse of SaveUserInfo.
	/// </summary>
	public SkyVuEngine.SkyVuNetwork.Client.Entities.UserEntity LoadUserInfo()
	{
		SkyVuEngine.SkyVuNetwork.Client.Entities.UserEntity userEntity = new SkyVuEngine.SkyVuNetwork.Client.Entities.UserEntity();
		userEntity.GamerTag = _localGameData.GamerTag;
		userEntity.Catalog = _localGameData.Category;
		userEntity.UserId = _localGameData.UserId;
		
		return userEntity;
	}
	#endregion
	/// <summary>
	/// Plain value with no backing component, so it is not loaded, saved or reset here.
	/// </summary>
	public int InterstitialCooldown
	{
		get;
		set;
	}

    /// <summary>
    /// Resets progress, currency and record in memory only, without saving to disk. Rank restarts
    /// at 1000, and campaign and level restart at 1; every level keeps its entry, with no stars, so
    /// the progress loaded after a login has its places. OfferPremium and OfferFreemium are not
    /// touched.
    /// </summary>
    public void ClearUserData()
    {
        _playerData.OwnedGameItems.Clear();
        // Readers of SavedUpgradeData get null after this until a new dictionary is assigned.
        _playerData.SavedUpgradeData = null;
        _playerData.Achievements.Clear();
        _playerData.Avatars.Clear();
        for (int i = 0; i < _playerData.LevelProgress.Count; i++) _playerData.LevelProgress[i] = 0;
        _playerData.Experience = 0;
        _playerData.Freemium = 0;
        _playerData.Premium = 0;
        _playerData.ConsumableGrenades = 0;
        _playerData.FortressLevel = 0;

        _playerData.CurrentCampaign = 1;
        _playerData.CurrentLevel = 1;

        _playerData.Wins = 0;
        _playerData.Losses = 0;
        _playerData.WinStreak = 0;
        _playerData.PlayerRank = 1000;

        // Marks both server updates as successful, which ApplyOfferCurrencyRoutine checks before
        // crediting offers.
        SuccessfullyUpdatedEconomy = true;
        SuccessfullyUpdatedCustomData = true;
    }


	#region Load game options
	/// <summary>
	/// Skipped entirely while GameOptions.Instance is null; the speed is stored as an int and cast
	/// back to GameSpeed.
	/// </summary>
	public void LoadGameOptions()
	{
		if (GameOptions.Instance != null)
		{
			GameOptions.Instance.SoundOn = _gameOptionsData.Sound;
			GameOptions.Instance.MusicOn = _gameOptionsData.Music;
			GameOptions.Instance.VoiceOn = _gameOptionsData.Voice;
			GameOptions.Instance.DialogueOn = _gameOptionsData.Dialogue;
			GameOptions.Instance.GameSpeed = (GameSpeed)_gameOptionsData.Speed;
		}
	}
	#endregion


	/// <summary>
	/// Updates only the in-memory values; nothing is written to disk here.
	/// </summary>
	public void SaveUserInfo(UserEntity userEntity)
	{
		_localGameData.GamerTag = userEntity.GamerTag;
		_localGameData.Category = userEntity.Catalog;
		_localGameData.UserId = userEntity.UserId;
	}

	/// <summary>
	/// Unlike LoadGameOptions, there is no null check, so GameOptions.Instance must exist.
	/// </summary>
	public void SaveGameOptions()
	{
		_gameOptionsData.Sound = GameOptions.Instance.SoundOn;
		_gameOptionsData.Music = GameOptions.Instance.MusicOn;
		_gameOptionsData.Voice = GameOptions.Instance.VoiceOn;
		_gameOptionsData.Dialogue = GameOptions.Instance.DialogueOn;
		_gameOptionsData.Speed = (int)GameOptions.Instance.GameSpeed;
	}


	/// <summary>
	/// Adds the tower's label id when TowerInfo knows the name; unknown names do nothing. Unlike
	/// the TowerName overload, it does not return early for an owned tower, so CreateUserItem runs
	/// on every call, while the set keeps the id only once.
	/// </summary>
	public void AddTower(string name)
	{
        Tower tower;
	    if (TowerInfo.Instance.GetTower(name, out tower))
	    {
			_playerData.OwnedGameItems.Add(tower.LabelId);
            if (tower.GameItemId.HasValue)
            {
                FortressGameManager.Instance.UserManager.CreateUserItem(tower.GameItemId.Value, null, null);
            }
	    }
	}

    /// <summary>
    /// Does nothing for an unknown tower or one already owned. Otherwise it asks the UserManager to
    /// create the server item, when the tower has a GameItemId, and then records the label id
    /// locally.
    /// </summary>
    public void AddTower(TowerName towerName)
    {
        Tower tower = TowerInfo.Instance.GetTower(towerName);

        if (tower != null)
        {
            if (_playerData.OwnedGameItems.Contains(tower.LabelId))
                return;
            
            if (tower.GameItemId.HasValue)
            {
                FortressGameManager.Instance.UserManager.CreateUserItem(tower.GameItemId.Value, null, null);
            }

            _playerData.OwnedGameItems.Add(tower.LabelId);
        }
    }

	/// <summary>
	/// False for a tower name TowerInfo does not know, as well as for one that is not owned.
	/// </summary>
	public bool OwnsTower(TowerName towerName)
	{
		Tower tower = TowerInfo.Instance.GetTower(towerName);

        if (tower == null)
            return false;

		return _playerData.OwnedGameItems.Contains(tower.LabelId);
	}

	public bool OwnsTower(string towerName)
	{
		Tower tower = null;
		if (TowerInfo.Instance.GetTower(towerName, out tower))
		{
			return _playerData.OwnedGameItems.Contains(tower.LabelId);
		}
		return false;
	}




	/// <summary>
	/// Returns a new list in the order TowerInfo.GetTowers yields the towers; it is empty when
	/// nothing is owned.
	/// </summary>
	public List<TowerName> GetUnlockedTowerNames()
	{
        HashSet<int> ownedGameItems = _playerData.OwnedGameItems;
		List<TowerName> unlockedTowerNames = new List<TowerName>();

		foreach (Tower tower in TowerInfo.Instance.GetTowers())
        {
            if (ownedGameItems.Contains(tower.LabelId))
            {
                unlockedTowerNames.Add(tower.TowerNameEnum);
            }
		}

		return unlockedTowerNames;
	}


    public List<string> GetGeneratorTowers()
    {
        // Refills the player component's generator list in place; the other three getters do the
        // same for their own list and TowerType.
        return OwnedTowerNames(((PlayerDataComponent)_localGameData.DataComponents[2]).GeneratorTowers, TowerType.Generator);
		
    }

	public List<string> GetOffenseTowers()
	{
		return OwnedTowerNames(((PlayerDataComponent)_localGameData.DataComponents[2]).OffenseTowers, TowerType.Offense);   
	}

	public List<string> GetDefenseTowers()
	{
		return OwnedTowerNames(((PlayerDataComponent)_localGameData.DataComponents[2]).DefenceTowers, TowerType.Defense);
	}

	public List<string> GetDemoTowers()
	{
		return OwnedTowerNames(((PlayerDataComponent)_localGameData.DataComponents[2]).DemoTowers, TowerType.Demo);
	}

	/// <summary>
	/// Refills a stored tower list with the names of the owned towers of the type, as GetEnemies does
	/// for enemies.
	/// </summary>
	private List<string> OwnedTowerNames(List<string> towerNames, TowerType type)
	{
		// Clearing first means the list holds only the current owned towers of this type, in
		// TowerInfo order.
		towerNames.Clear();
		foreach (Tower tower in TowerInfo.Instance.GetTowers(type))
		{
			if (_playerData.OwnedGameItems.Contains(tower.LabelId))
			{
				towerNames.Add(tower.TowerNameString);
			}
		}
		return towerNames;
	}

	/// <summary>
	/// Stops at the first owned tower; false when none is owned or TowerInfo has no towers.
	/// </summary>
	public bool HasTowers()
	{
        HashSet<int> ownedGameItems = _playerData.OwnedGameItems;

		foreach (Tower tower in TowerInfo.Instance.GetTowers())
        {
            if (ownedGameItems.Contains(tower.LabelId))
            {
                return true;
            }
		}
        
        return false;
	}


    public List<string> GetEnemies()
    {
        HashSet<int> ownedGameItems = _playerData.OwnedGameItems;

        // With the debug unlock flag, every enemy is returned in a new list and the stored Enemies
        // list is left as it was.
        if (FortressGameManager.Instance.UnlockEnemiesDebug)
        {
            List<string> enemyNames = new List<string>();
            foreach (Enemy enemy in EnemyInfo.Instance.GetEnemies())
            {
                enemyNames.Add(enemy.EnemyName.ToString());
            }
            return enemyNames;
        }

        // Otherwise only enemies whose label id is owned are listed, and that list replaces the
        // player component's Enemies before being returned.
        List<string> debugList = new List<string>();
        foreach (Enemy enemy in EnemyInfo.Instance.GetEnemies())
        {
            if (ownedGameItems.Contains(enemy.LabelId))
            {
                debugList.Add(enemy.EnemyName.ToString());
            }
        }

        ((PlayerDataComponent)_localGameData.DataComponents[2]).Enemies = debugList;

        return ((PlayerDataComponent)_localGameData.DataComponents[2]).Enemies;
    }

    /// <summary>
    /// Unknown names and label ids below 0 are ignored, so -1 never enters the owned set.
    /// </summary>
    public void AddEnemy(string name)
    {
        Enemy enemy;
        if (EnemyInfo.Instance.GetEnemy(name, out enemy))
        {
            if (enemy.LabelId > -1 && !_playerData.OwnedGameItems.Contains(enemy.LabelId))
            {
                _playerData.OwnedGameItems.Add(enemy.LabelId);
            }
        }
    }

    public string HelpLink
    {
        get
        {
            if (_gameData.GameSettings.ContainsKey("hlp"))
            {
				return _gameData.GameSettings["hlp"].Value;
            }
            return "https://support.game-site.example/anonymous_requests/new";
        }
    }

    public string BBRLinkIphone
    {
        get
        {
            if (_gameData.GameSettings.ContainsKey("mg1"))
            {
				return _gameData.GameSettings["mg1"].Value;
            }
            return "https://itunes.apple.com/us/app/battle-bears/idYOUR_APP_ID";
        }
    }

    public string BBRLinkAndroid
    {
        get
        {
            if (_gameData.GameSettings.ContainsKey("mg2"))
            {
				return _gameData.GameSettings["mg2"].Value;
            }
            return "https://play.google.com/store/apps/details?id=YOUR_APP_ID";
        }
    }

	public HashSet<int> GetOwnedLabelIds()
	{
		return _playerData.OwnedGameItems;
	}

    /// <summary>
    /// Same filter as AddEnemy: negative ids are dropped, and ids already owned are not added
    /// again.
    /// </summary>
    public void AddOwnedLabelId(int id)
    {
		if (!_playerData.OwnedGameItems.Contains(id) && id > -1)
        {
            _playerData.OwnedGameItems.Add(id);
        }
    }

	public void AddOwnedLabelIds(HashSet<int> labelIds)
    {
        foreach (int id in labelIds)
        {
			if (!_playerData.OwnedGameItems.Contains(id) && id > -1)
            {
                _playerData.OwnedGameItems.Add(id);
            }
        }
    }

	/// <summary>
	/// Maps how the match-up was rated to a settings key for a win. A status outside the five cases
	/// leaves the key empty, and GetDeltaRank then returns 0.
	/// </summary>
	public int WinDeltaRank(FortressGameManager.RankStatus status)
	{
		string settingsKey = string.Empty;

        switch(status)
        {
            case FortressGameManager.RankStatus.Equal:
                settingsKey = "weq";
                break;
            case FortressGameManager.RankStatus.SlightlyFavored:
                settingsKey = "wsf";
                break;
            case FortressGameManager.RankStatus.Favored:
                settingsKey = "wfd";
                break;
            case FortressGameManager.RankStatus.SlightlyUnfavored:
                settingsKey = "wsu";
                break;
            case FortressGameManager.RankStatus.Unfavored:
                settingsKey = "wuf";
                break;
        }

        return GetDeltaRank(settingsKey);
    }

    /// <summary>
    /// Same mapping as WinDeltaRank, using the keys for a loss.
    /// </summary>
    public int LoseDeltaRank(FortressGameManager.RankStatus status)
    {
        string settingsKey = string.Empty;

        switch (status)
        {
            case FortressGameManager.RankStatus.Equal:
                settingsKey = "leq";
                break;
            case FortressGameManager.RankStatus.SlightlyFavored:
                settingsKey = "lsf";
                break;
            case FortressGameManager.RankStatus.Favored:
                settingsKey = "lfd";
                break;
            case FortressGameManager.RankStatus.SlightlyUnfavored:
                settingsKey = "lsu";
                break;
            case FortressGameManager.RankStatus.Unfavored:
                settingsKey = "luf";
                break;
        }

        return GetDeltaRank(settingsKey);
    }

    private int GetDeltaRank(string settingsKey)
    {
        if (settingsKey == string.Empty) // should never happen
        {
            return 0;
        }

        // A missing key gives a change of 0, so ranks do not move until the server sends these
        // settings.
        if (!_gameData.GameSettings.ContainsKey(settingsKey))
        {
            return 0;
        }
        
        GameSettingEntity gameSetting = _gameData.GameSettings[settingsKey];
        // Uses int.Parse rather than Parsers.ParseInt, so a present but non-numeric value throws
        // FormatException instead of falling back.
        return int.Parse(gameSetting.Value);
    }


    /// <summary>
    /// 30 when the "SPC" setting is absent; a present value is read with int.Parse, as in
    /// GetDeltaRank.
    /// </summary>
    public int FortressSwitchPremiumCost()
    {
        if (!_gameData.GameSettings.ContainsKey("SPC"))
        {
            return 30;
        }

        GameSettingEntity gameSetting = _gameData.GameSettings["SPC"];
        return int.Parse(gameSetting.Value);
    }
}
