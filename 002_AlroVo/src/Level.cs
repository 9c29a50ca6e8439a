/*
 * Paces one level's enemies. The settings come from the inspector or, for a networked instance,
 * from a hashtable that Start passes to Populate. Begin logs analytics and may show the opening
 * dialog. BeginSpawning then waits until the game is ready and starts coroutines: UpdateWave
 * raises the spawner's threat and rate for each wave, UpdateRates ramps the values between waves,
 * ThreatDecay lowers the running threat, and IncreaseEnemyScale grows enemy scale in endless play.
 * End records stars and achievements, saves, and opens the after-action menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SkyVuEngine.SkyVuNetwork.Client;
using UnityEngine;

public class Level : MonoBehaviour
{
    public delegate void PostLevel();
    private event PostLevel _postLevelEvent;

    /// <summary>
    /// Subscribers run when UpdateWave exhausts its wave count, and when BossDefeated is set true
    /// on the boss level.
    /// </summary>
    public event PostLevel PostLevelEvent
    {
        add { _postLevelEvent += value; }
        remove { _postLevelEvent -= value; }
    }

    /// <summary>
    /// _inWave is true only during a wave's duration, and UpdateRates skips its ramp while it is
    /// set. _wavesEnded ends the loops of UpdateRates, ThreatDecay and IncreaseEnemyScale.
    /// </summary>
    private bool _inWave, _wavesEnded, _dialogEnabled, _bossDefeated, _levelEnded, _isEndless;
    /// <summary>
    /// These hold the between-wave threat and spawn rate saved by UpdateRates. UpdateWave restores
    /// them to the spawner after each wave, so they stay 0 until an UpdateRates tick has run
    /// outside a wave.
    /// </summary>
    private int _currentThreat;
    private float _currentSpawnRate;
    
    /// <summary>
    /// Threats are capped from above by their maximums, while rates and frequencies are clamped
    /// from below by their minimums. Only negative increments move a rate or frequency toward its
    /// clamp.
    /// </summary>
    [SerializeField]
    private float _baseThreat, _threatIncrement, _maximumThreat, _threatDecayAmount, _threatDecayInterval;
    [SerializeField]
    private float _baseSpawnRate, _spawnRateIncrement, _minimumSpawnRate;
    [SerializeField]
    private float _waveThreat, _waveThreatIncrement, _maximumWaveThreat;
    [SerializeField]
    private float _waveSpawnRate, _waveSpawnRateIncrement, _minimumWaveSpawnRate;
    [SerializeField]
    private float _updateFrequency, _waveFrequency, _waveFrequencyIncrement, _minimumWaveFrequency;
    [SerializeField]
    private float _waveDuration, _waveDurationIncrement, _maximumWaveDuration;
    [SerializeField]
    private int _numberOfWaves;
    [SerializeField]
    private List<string> _enemies;
    [SerializeField]
    private Statement _preDialog;
    [SerializeField]
    private Statement _postDialog;
    /// <summary>
    /// Added to the tower-loss limits for two and three stars on the boss level. With 3, losing up
    /// to 8 towers still earns two stars and losing up to 3 earns three.
    /// </summary>
    [SerializeField]
    private int _bossLevelStarHandicap = 3;

    [SerializeField]
    private string _sfxIncomeingWave = "sfx_abbi_incomingwave";

    [SerializeField]
    private string _sfxFinalWave = "sfx_abbi_finalwave";



    [SerializeField]
    // every X seconds, add _baseEnemyScale to current enemy scale
    private float _enemyScaleInterval = 60;

    /// <summary>
    /// In endless play past the set waves, this is added once at once and then every
    /// _enemyScaleInterval seconds. With 0.5 and 60, the scale goes 1 → 1.5 immediately and reaches
    /// 2.0 a minute later.
    /// </summary>
    [SerializeField]
    private float _baseEnemyScale = .5f;

    [SerializeField]
    private float _currentEnemyScale = 1;



    public float CurrentEnemyScale
    {
        get
        {
            return _currentEnemyScale;
        }
    }

    public bool WavesEnded
    {
        get
        {
            return _wavesEnded;
        }
    }

    public bool BossLevel
    {
        get
        {
            // True on the campaign's last level, where the current level number equals the level
            // count. False when there is no CampaignManager.
            return CampaignManager.Instance != null && CampaignManager.Instance.CurrentLevel == CampaignManager.Instance.NumberOfLevels;
        }
    }

    public bool IsEndless
    {
        get
        {
            return _isEndless;
        }
        set
        {
            _isEndless = value;
        }
    }

    public List<string> Enemies
    {
        get
        {
            return _enemies;
        }
    }

    public bool DialogEnabled
    {
        get
        {
            return _dialogEnabled;
        }
        set
        {
            _dialogEnabled = value;
        }
    }

    public bool BossDefeated
    {
        get
        {
            return _bossDefeated;
        }
        set
        {
            _bossDefeated = value;
            // Setting true on the boss level fires the post-level event at once. UpdateWave also
            // checks the flag before and after each wave and stops there.
            if (BossLevel && _bossDefeated && _postLevelEvent != null)
            {
                _postLevelEvent();
            }
        }
    }

    /// <summary>
    /// These three are copied into EnemySpawner once spawning has begun.
    /// </summary>
    public float ChanceToSpawnMultiple { get; private set; }
    public int MaxNumberToSpawn { get; private set; }
    public float TimeTillMultiSpawn { get; set; }

    /// <summary>
    /// True from Begin until BeginSpawning has finished configuring the spawner.
    /// </summary>
    public bool WaitingToBegin { get; private set; }

    // Use this for initialization
    void Start() 
    {
        _wavesEnded = false;
        // Replaces any inspector list with an empty one, which Populate then fills.
        _enemies = new List<string>();
        PhotonView photonView = gameObject.GetComponent<PhotonView>();
        
        
        // A networked instance carries the level settings as a hashtable in the first
        // instantiation datum.
        if (photonView != null && photonView.instantiationData != null)
        {
            Populate((Hashtable)photonView.instantiationData[0]);
        }
    }
        
    /// <summary>
    /// Every key must hold a boxed double, or the cast in ReadFloatFromJson throws. Counts are
    /// truncated to int, so 4.9 waves becomes 4. "enemies" must be an ArrayList of strings, and
    /// each name is loaded immediately through ResourceManager before it is added. The pre and post
    /// dialogs come from DialogManager's current dialog.
    /// </summary>
    public void Populate(Hashtable levelData) 
    {
        _baseThreat = ReadFloatFromJson(levelData,"baseThreat");
        _threatIncrement = ReadFloatFromJson(levelData,"threatIncrement");
        _maximumThreat = ReadFloatFromJson(levelData,"maximumThreat");
        _threatDecayAmount = ReadFloatFromJson(levelData,"threatDecayAmount");
        _threatDecayInterval = ReadFloatFromJson(levelData,"threatDecayInterval");
        _baseSpawnRate = ReadFloatFromJson(levelData,"baseSpawnRate");
        _spawnRateIncrement = ReadFloatFromJson(levelData,"spawnRateIncrement");
        _minimumSpawnRate = ReadFloatFromJson(levelData,"minimumSpawnRate");
        _waveThreat = ReadFloatFromJson(levelData,"waveThreat");
        _waveThreatIncrement = ReadFloatFromJson(levelData,"waveThreatIncrement");
        _maximumWaveThreat = ReadFloatFromJson(levelData,"maximumWaveThreat");
        _waveSpawnRate = ReadFloatFromJson(levelData,"waveSpawnRate");
        _waveSpawnRateIncrement = ReadFloatFromJson(levelData,"waveSpawnRateIncrement");
        _minimumWaveSpawnRate = ReadFloatFromJson(levelData,"minimumWaveSpawnRate");
        _updateFrequency = ReadFloatFromJson(levelData,"updateFrequency");
        _waveFrequency = ReadFloatFromJson(levelData,"waveFrequency");
        _waveFrequencyIncrement = ReadFloatFromJson(levelData,"waveFrequencyIncrement");
        _minimumWaveFrequency = ReadFloatFromJson(levelData,"minimumWaveFrequency");
        _waveDuration = ReadFloatFromJson(levelData,"waveDuration");
        _waveDurationIncrement = ReadFloatFromJson(levelData,"waveDurationIncrement");
        _maximumWaveDuration = ReadFloatFromJson(levelData,"maximumWaveDuration");
        _numberOfWaves = (int)ReadFloatFromJson(levelData, "numberOfWaves");

        ChanceToSpawnMultiple = ReadFloatFromJson(levelData, "chanceToSpawnMultiple");
        TimeTillMultiSpawn = ReadFloatFromJson(levelData, "timeTillMultiSpawn");
        MaxNumberToSpawn = (int)ReadFloatFromJson(levelData,"maxNumberToSpawn");

        ArrayList ar = levelData["enemies"] as ArrayList;
        object[] enemiesObj = ar.ToArray();
        foreach (string obj in enemiesObj)
        {
            ResourceManager.Instance.LoadSingleResource(new AssetInfo(obj, null, Priority.Immediate));
            _enemies.Add(obj);
        }

        _preDialog = DialogManager.Instance.GetCurrentDialog("pre");
        _postDialog = DialogManager.Instance.GetCurrentDialog("post");
    }
    
    private float ReadFloatFromJson(Hashtable levelData, string name) 
    {
        // Unboxes to double first, because a boxed double cannot be cast straight to float. A
        // missing key unboxes null and throws.
        return (float)((double)levelData[name]);
    }

    public void Begin() 
    {
        WaitingToBegin = true;
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Campaign #", CampaignManager.Instance.CurrentCampaign.ToString());
        parameters.Add("Level #", CampaignManager.Instance.CurrentLevel.ToString());
        parameters.Add("Hero", FortressGameManager.Instance.SelectedHero.ToString());
        // A null tower list becomes an empty array, so this loop and the loops in End and
        // CheckLevelEndAchievements can iterate it.
        if (FortressGameManager.Instance.MultiplayerTowers == null)
        {
            FortressGameManager.Instance.MultiplayerTowers = new string[0];
        }
        for (int i = 0; i < FortressGameManager.Instance.MultiplayerTowers.Length; ++i)
        {
            // Keys are numbered from 1: "selected tower 1", "selected tower 2" and so on.
            parameters.Add("selected tower " + (i+1), FortressGameManager.Instance.MultiplayerTowers[i]);
        }
        FlurryLoggingManager.Instance.LogEvent("Begin Level", parameters);
        
        LevelManager.Instance.TowersDestroyed = 0;
        // The opening dialog runs only when dialogue is on in the options, it has text, dialog is
        // enabled and the level is not endless. BeginSpawning waits for it to finish.
        if (GameOptions.Instance.DialogueOn && _preDialog != null && _preDialog.Text != null && _dialogEnabled && !_isEndless)
            DialogManager.Instance.RunDialog(_preDialog);
        StartCoroutine(BeginSpawning());
    }

    private void CheckLevelEndAchievements()
    {
        // Loadout achievements are skipped on campaign 1, level 1.
        if (CampaignManager.Instance.CurrentCampaign != 1 ||
            CampaignManager.Instance.CurrentLevel != 1)
        {
            int towerCount = 0;
            bool hasTurtle = false;
            bool hasTreadmill = false;
            foreach (var tower in FortressGameManager.Instance.MultiplayerTowers)
            {
                // Generator and Treadmill towers count toward towerCount and Turtle does not. F02
                // needs a loadout with neither of the counted kinds.
                if (tower.Contains("Generator"))
                {
                    towerCount++;
                }
                else if (tower.Contains("Treadmill"))
                {
                    towerCount++;
                    hasTreadmill = true;
                }
                else if (tower.Contains("Turtle"))
                {
                    hasTurtle = true;
                }
            }

            if (towerCount == 0)
            {
                GameAchievementManager.Instance.AwardAchievement("F02");
            }
            else if (FortressGameManager.Instance.MultiplayerTowers.Length == 2 &&
                     (CampaignManager.Instance.CurrentCampaign != 1 || CampaignManager.Instance.CurrentLevel > 3))
            {
                if (hasTurtle && hasTreadmill)
                {
                    GameAchievementManager.Instance.AwardAchievement("F03");
                }
            }
        }

        int count1 = 0;
        int count2 = 0;
        int count3 = 0;
        // End stores 1 to 3 stars per level, ten levels per campaign, at indices 0–9, 10–19 and
        // 20–29. A sum of 30 means every level of that campaign has three stars.
        for (int i = 0; i < 10; ++i)
        {
            count1 += DataManager.Instance.LevelProgress[i];
            count2 += DataManager.Instance.LevelProgress[i + 10];
            count3 += DataManager.Instance.LevelProgress[i + 20];
        }
        if (count1 == 30)
        {
            GameAchievementManager.Instance.AwardAchievement("F28");
        }
        if (count2 == 30)
        {
            GameAchievementManager.Instance.AwardAchievement("F29");
        }
        if (count3 == 30)
        {
            GameAchievementManager.Instance.AwardAchievement("F30");
        }
        if (count1 == 30 && count2 == 30 && count3 == 30)
        {
            GameAchievementManager.Instance.AwardAchievement("F31");
        }
    }

    public void End()
    {
        // Flattens campaign and level into a 0-based index: campaign 2, level 4 gives 10 + 3 = 13.
        int levelNum = (CampaignManager.Instance.CurrentCampaign - 1) * 10;
        levelNum += (CampaignManager.Instance.CurrentLevel - 1);
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Campaign #", CampaignManager.Instance.CurrentCampaign.ToString());
        parameters.Add("Level #", CampaignManager.Instance.CurrentLevel.ToString());
        parameters.Add("Hero", FortressGameManager.Instance.SelectedHero.ToString());
        bool firstTime = false;
        int handicap = 0;
        if (BossLevel)
        {
            handicap = _bossLevelStarHandicap;
        }
        // Relies on Begin having replaced a null tower list with an empty array.
        for (int i = 0; i < FortressGameManager.Instance.MultiplayerTowers.Length; ++i)
        {
            parameters.Add("selected tower " + (i + 1), FortressGameManager.Instance.MultiplayerTowers[i]);
        }
        // Any completion earns one star, and only the first completion is flagged for the
        // after-action menu.
        if (DataManager.Instance.LevelProgress[levelNum] < 1)
        { 
            parameters.Add("First Time Completion", "true");
            firstTime = true;
            DataManager.Instance.LevelProgress[levelNum] = 1;
        }
        else
        {
            parameters.Add("First Time Completion", "false");
        }
        // Stars only rise, because each check requires fewer stars already stored. With no
        // handicap, losing 5 or fewer towers gives two stars and losing none gives three. Both
        // checks can pass in one call.
        if (LevelManager.Instance.TowersDestroyed <= (5 + handicap) && DataManager.Instance.LevelProgress[levelNum] < 2)
        {
            parameters.Add("Awarded 2 Stars", "true");
            DataManager.Instance.LevelProgress[levelNum] = 2;
        }
        if (LevelManager.Instance.TowersDestroyed <= (0 + handicap) && DataManager.Instance.LevelProgress[levelNum] < 3)
        {
            parameters.Add("Awarded 3 Stars", "true");
            DataManager.Instance.LevelProgress[levelNum] = 3;
        }

        // Runs after the stars are written, so the campaign totals include this level. The
        // progress is then saved locally.
        CheckLevelEndAchievements();
        FlurryLoggingManager.Instance.LogEvent("Completed Level", parameters);
        DataManager.Instance.SaveDataLocally();
        if (GameOptions.Instance.DialogueOn && _postDialog != null && _postDialog.Text != null && _dialogEnabled && !_isEndless)
            DialogManager.Instance.RunDialog(_postDialog);
        StartCoroutine(AfterAction(firstTime));
    }
    
    /// <summary>
    /// Waits for any closing dialog and for the unloading of unused assets. It then puts the
    /// after-action menu beside the HUD at local z −15 and passes on the first-completion flag.
    /// </summary>
    private IEnumerator AfterAction(bool firstTimeCompletion) 
    {
        while (DialogManager.Instance.IsRunningDialog) 
        {
            yield return new WaitForEndOfFrame();
        }
        
        AsyncOperation unload = Resources.UnloadUnusedAssets();
        while (!unload.isDone) 
        {
            yield return null;
        }
        GameObject afterActionMenu = Instantiate(Resources.Load("AfterActionMenu")) as GameObject;
        afterActionMenu.transform.parent = GameHUDMenuController.Instance.transform.parent;
        afterActionMenu.transform.localPosition = new Vector3(0, 0, -15);
        AfterActionMenuController afterActionComponent = afterActionMenu.GetComponent<AfterActionMenuController>();
        if (afterActionComponent != null)
        {
            afterActionComponent.FirstTimeCompletion = firstTimeCompletion;
        }
    }
    
    private IEnumerator BeginSpawning() 
    {
        // Holds spawning until no dialog is running, the progress controller exists and the game
        // manager is ready.
        while (DialogManager.Instance.IsRunningDialog || LevelProgressController.Instance == null || !FortressGameManager.Instance.IsReady)
        {
            yield return null;
        }
        _wavesEnded = false;
        // Spawning starts from the between-wave base values. UpdateRates and UpdateWave change
        // them from here.
        EnemySpawner.Instance.MaxThreat = (int)_baseThreat;
        EnemySpawner.Instance.SpawnRate = _baseSpawnRate;
        EnemySpawner.Instance.StartSpawning(_enemies, _baseSpawnRate);
        StartCoroutine("UpdateWave");
        StartCoroutine("UpdateRates");
        StartCoroutine("ThreatDecay");
        GameHUDMenuController.Instance.StartTowerCooldowns();
        // The progress controller receives the same duration and frequency settings that
        // UpdateWave follows.
        LevelProgressController.Instance.SetUpWaveDurations(_waveDuration, _waveDurationIncrement, _maximumWaveDuration, _numberOfWaves);
        LevelProgressController.Instance.SetupWavesAndStart(_waveFrequency, _waveFrequencyIncrement, _minimumWaveFrequency, _numberOfWaves);
        EnemySpawner.Instance.ChanceToSpawnMultiple = ChanceToSpawnMultiple;
        EnemySpawner.Instance.MaxNumberToSpawn = MaxNumberToSpawn;
        EnemySpawner.Instance.TimeTillMultiSpawn = TimeTillMultiSpawn;
        WaitingToBegin = false;
    }
    
    private IEnumerator UpdateWave() 
    {
        GameObject incomingWavePrefab = null;
        GameObject incomingFinalWavePrefab = null;
        // Signs and their sounds are loaded unless the level is both endless and the boss level.
        // Otherwise the prefabs stay null and no sign is shown.
        if (!_isEndless || !BossLevel)
        {
            incomingWavePrefab = Resources.Load("IncomingWave") as GameObject;
            incomingFinalWavePrefab = Resources.Load("IncomingWaveFinal") as GameObject;
            AudioController.Instance.LoadSound(_sfxIncomeingWave);
            AudioController.Instance.LoadSound(_sfxFinalWave);
        
        }
        
        // Ends by count only when the level is neither the boss level nor endless. Otherwise it
        // ends only through the boss-defeated exits, and endless play starts scaling enemies once
        // it passes the set waves.
        for (int i = 0; i < _numberOfWaves || BossLevel || _isEndless; i++)
        {
            if (i == _numberOfWaves && _isEndless)
            {
                StartCoroutine(IncreaseEnemyScale());
            }

            // The sign appears at most 2 seconds before the wave. With _waveFrequency 10, it waits
            // 8 s, shows the sign, then waits 2 s; with 1.5, it waits 0 s and then 1.5 s.
            float timeBeforeWave = Mathf.Min(_waveFrequency, 2);
            yield return new WaitForSeconds(_waveFrequency - timeBeforeWave);
            // The last numbered wave gets the final-wave sign when there is more than one wave,
            // though in endless play it plays the normal wave sound. Every sign is destroyed after
            // 5 seconds.
            if (i == _numberOfWaves - 1 && _numberOfWaves > 1) 
            {
                if (incomingFinalWavePrefab != null) 
                {
                    GameObject sign = Instantiate((UnityEngine.Object)incomingFinalWavePrefab) as GameObject;
                    if (!_isEndless)
                    {
                        AudioController.Instance.PlayCachedSound(_sfxFinalWave,.1f);    
                    }
                    else
                    {
                        AudioController.Instance.PlayCachedSound(_sfxIncomeingWave,.1f);
                    }
                    Destroy(sign, 5f);
                }
            } 
            else if (incomingWavePrefab != null) 
            {
                UnityEngine.Object sign = Instantiate(incomingWavePrefab);
                AudioController.Instance.PlayCachedSound(_sfxIncomeingWave, .1f);
                Destroy(sign, 5f);
            }
            yield return new WaitForSeconds(timeBeforeWave);
            if (BossLevel && _bossDefeated) 
            {
                yield break;
            }
            EnemySpawner.Instance.InWave = _inWave = true;
            // Wave threat grows by the increment per wave index, up to the maximum. Base 10,
            // increment 5 and maximum 25 give 10, 15, 20, 25, 25. Spawn rate is clamped from below
            // instead.
            EnemySpawner.Instance.MaxThreat = (int)(_waveThreat + _waveThreatIncrement * i);
            if (EnemySpawner.Instance.MaxThreat > (int)_maximumWaveThreat) 
            {
                EnemySpawner.Instance.MaxThreat = (int)_maximumWaveThreat;
            }
            EnemySpawner.Instance.SpawnRate = _waveSpawnRate + _waveSpawnRateIncrement * i;
            if (EnemySpawner.Instance.SpawnRate < _minimumWaveSpawnRate) 
            {
                EnemySpawner.Instance.SpawnRate = _minimumWaveSpawnRate;
            }

            yield return new WaitForSeconds(_waveDuration);
            // After the wave the between-wave values saved by UpdateRates come back. The next
            // wave's frequency and duration are then adjusted and clamped.
            EnemySpawner.Instance.MaxThreat = _currentThreat;
            EnemySpawner.Instance.SpawnRate = _currentSpawnRate;
            _waveFrequency += _waveFrequencyIncrement;
            if (_waveFrequency < _minimumWaveFrequency) 
            {
                _waveFrequency = _minimumWaveFrequency;
            }
            _waveDuration += _waveDurationIncrement;
            if (_waveDuration > _maximumWaveDuration) 
            {
                _waveDuration = _maximumWaveDuration;
            }
            EnemySpawner.Instance.InWave = _inWave = false;
            if (BossLevel && _bossDefeated) 
            {
                yield break;
            }
        }
        // Reached only when the count ends the loop. Setting _wavesEnded also ends the other
        // coroutines' loops.
        _wavesEnded = true;
        EnemySpawner.Instance.StopSpawning();
        if(_postLevelEvent != null)
        {
            _postLevelEvent();
        }
    }
    
    private IEnumerator IncreaseEnemyScale()
    {
        // Adds before waiting, so the first increase happens as soon as endless scaling starts.
        while (!_wavesEnded)
        {
            _currentEnemyScale += _baseEnemyScale;
            yield return new WaitForSeconds(_enemyScaleInterval);
        }
    }
    
    private IEnumerator UpdateRates() 
    {
        while (!_wavesEnded) 
        {
            // Each tick outside a wave adds _threatIncrement, then truncates, so 10 + 0.5 stays at
            // 10. Threat is capped at _maximumThreat and spawn rate is kept at or above
            // _minimumSpawnRate. Both results are saved for UpdateWave to restore.
            yield return new WaitForSeconds(_updateFrequency);
            if (!_inWave) 
            {
                EnemySpawner.Instance.MaxThreat = (int)(EnemySpawner.Instance.MaxThreat + _threatIncrement);
                if (EnemySpawner.Instance.MaxThreat > _maximumThreat)
                {
                    EnemySpawner.Instance.MaxThreat = (int)_maximumThreat;
                }
                _currentThreat = EnemySpawner.Instance.MaxThreat;
                EnemySpawner.Instance.SpawnRate += _spawnRateIncrement;
                if (EnemySpawner.Instance.SpawnRate < _minimumSpawnRate) 
                {
                    EnemySpawner.Instance.SpawnRate = _minimumSpawnRate;
                }
                _currentSpawnRate = EnemySpawner.Instance.SpawnRate;
            }
        }
    }
    

    private IEnumerator ThreatDecay() 
    {
        while (!_wavesEnded) 
        {
            yield return new WaitForSeconds(_threatDecayInterval);
            // Runs during waves too, with no _inWave check. The amount is truncated, so a decay of
            // 1.9 removes 1.
            EnemySpawner.Instance.CurrentThreat -= (int)_threatDecayAmount;
        }
    }
}
