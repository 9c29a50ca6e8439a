/*
 * Drives the end-of-match results screen for campaign, endless and multiplayer play. On Start it
 * banks the rewards for the result type, snapshots the player's banks, fills the labels, and
 * starts the intro animation, the dark fade and either the award window, the star display or the
 * experience count. Control then passes along a chain of coroutines: StartWithAwardRoutine leads
 * to StarsDisplayRoutine or LevelCountRoutine, StarsDisplayRoutine leads to LevelCountRoutine, and
 * LevelCountRoutine pauses at each level-up for ShowLevelUpRewardsRoutine before enabling the next
 * button. Meanwhile Update ticks Count every frame to roll the kill, tower, currency and time
 * labels up toward their totals. Button releases play the appear animation in reverse before
 * another scene loads.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SkyVuEngine.Core.Enums;
using SkyVuEngine.SkyVuNetwork;

/// <summary>
/// Button actions run through ButtonUnpressed. Awake sets LevelManager's AfterActionMenuLoaded flag
/// and OnDestroy clears it, so the flag follows this menu's lifetime.
/// </summary>
public class AfterActionMenuController : IButtonListener
{

    #region Editor fields
    
    /// <summary>
    /// Chooses which rewards RewardCurrency banks, which labels Start fills, which routine follows
    /// the award window and which scene ForwardButton loads.
    /// </summary>
    [SerializeField] private AfterActionType _menuType;
    /// <summary>
    /// Seconds between ticks of Count; each tick advances every running counter by at most one.
    /// </summary>
    [SerializeField] private float _countCooldownSeconds = 0.4f;
    [SerializeField] private Animation _appearAnimation;
    [SerializeField] private TextMesh _textLevelNumber;
    [SerializeField] private TextMesh _textCampaignNumber;
    [SerializeField] private TextMesh _textEnemiesKilled;
    [SerializeField] private TextMesh _textTowersDestroyed;
    [SerializeField] private TextMesh _textFreemiumEarned;
    [SerializeField] private TextMesh _textPremiumEarned;
    [SerializeField] private TextMesh _textExperience;
    [SerializeField] private TextMesh _textExperienceBg;
    [SerializeField] private TextMesh _textExperienceNext;
    [SerializeField] private TextMesh _textExperienceNextBg;
    [SerializeField] private TextMesh _textPlayerLevel;
    [SerializeField] private string _myFacebookAppID;
    [SerializeField] private string _myFacebookSecret;
    [SerializeField] private tk2dSprite _darkSprite;
    [SerializeField] private Renderer _levelRenderer;
    [SerializeField] private Renderer _clearedRenderer;
    [SerializeField] private Renderer _victoryRenderer;
    [SerializeField] private Renderer _dashRenderer;
    [SerializeField] private Renderer _star1;
    [SerializeField] private Renderer _star2;
    [SerializeField] private Renderer _star3;
    [SerializeField] private List<ParticleSystem> _starParticles;
    [SerializeField] private ClockController _clockController;
    [SerializeField] private TextMesh _textLevelTime;
    [SerializeField] private string _countSound = "sfx_endbattle_score";
    [SerializeField] private string _starSound = "sfx_endbattle_stars";
    [SerializeField] private string _levelUpSound = "sfx_levelup";
    [SerializeField] private string _coinSound = "sfx_endbattle_coins";
    /// <summary>
    /// x is the bar's x scale at zero experience and y is its scale at the level cap. With (0.5,
    /// 85) and 40 of 100 experience, the scale is 0.5 + 0.4 * 84.5 = 34.3.
    /// </summary>
    [SerializeField] private Vector2 _levelBarScaleThreshold = new Vector2 (0.5f, 85);
    [SerializeField] private Transform _levelBarTransform;
    [SerializeField] private GameObject _awardWindowPrefab;
    [SerializeField] private GUIButton _nextButton;
    [SerializeField] private tk2dSprite _winLoseSprite;
    [SerializeField] private GameObject _player1AvatarContainer;
    [SerializeField] private GameObject _player2AvatarContainer;
    [SerializeField] private TextMesh _player1Name;
    [SerializeField] private TextMesh _player2Name;
    [SerializeField] private TextMesh _player1RankText;
    [SerializeField] private TextMesh _player2RankText;
    [SerializeField] private TextMesh _player1DeltaRankText;
    [SerializeField] private TextMesh _player2DeltaRankText;
    [SerializeField] private Material _redMaterial;
    [SerializeField] private Material _greenMaterial;
    [SerializeField] private GameObject _player1ConcedeTextObject;
    [SerializeField] private GameObject _player2ConcedeTextObject;
    #endregion
    
    #region Private fields
    
    /// <summary>
    /// Copies of the player's banks, taken in Start right after RewardCurrency. Count counts up to
    /// these, and LevelCountRoutine counts the experience copy down to zero.
    /// </summary>
    private int _bankedFreemium, _bankedExperience, _bankedPremium;
    /// <summary>
    /// Values currently shown on the labels. Count and LevelCountRoutine raise them one step at a
    /// time, and _timeCount is in whole seconds.
    /// </summary>
    private int _enemiesKilledCount, _freemiumCount, _premiumCount, 
        _experienceCount, _towersDestroyedCount, _nextLevelExperience,
        _timeCount;
    /// <summary>
    /// Time accumulated since the last Count tick.
    /// </summary>
    private float _countTimer;
    /// <summary>
    /// Set by the first exit request so that later button releases start no second reverse
    /// animation or scene load.
    /// </summary>
    private bool _isAnimatingOut;
    /// <summary>
    /// Written by ShowVictory and ShowLoss and read by RewardCurrency during Start.
    /// </summary>
    private bool _multiplayerWin;
    
    #endregion
    
    #region Properties
    
    /// <summary>
    /// Gate for LevelCountRoutine in multiplayer games: the experience count waits while it is
    /// false. Awake sets it to false, so code outside this class must set it to true before the
    /// count and the next button can go on.
    /// </summary>
    public bool MultiplayerMenuCanDoLevelCount { get; set; }

    /// <summary>
    /// When true, a campaign result banks the first-clear rewards instead of the repeat rewards.
    /// </summary>
    public bool FirstTimeCompletion { get; set; }

    /// <summary>
    /// The player's rank change, shown beside their rank in a multiplayer result. For example, 12
    /// shows as "(+12)", -5 as "(-5)" and 0 as "(0)".
    /// </summary>
    public int MyDeltaRank { get; set; }

    /// <summary>
    /// When true, the forward button loads the map scene even from a multiplayer result.
    /// </summary>
    public bool TutorialAIMatch { get; set; }

    #endregion

    #region Public methods
    
    /// <summary>
    /// Banks this result's experience, premium and freemium into PlayerController. Start calls it
    /// before it reads the banks, so the animated counts include these amounts.
    /// </summary>
    private void RewardCurrency()
    {
        if (_menuType == AfterActionType.Campaign)
        {
            if (FirstTimeCompletion)
            {
                PlayerController.Instance.BankExperience(
                    DataManager.Instance.ExperiencePerCampaignLevel);
                PlayerController.Instance.BankPremium(
                    DataManager.Instance.PremiumPerCampaignLevel);
                PlayerController.Instance.BankFreemium(
                    DataManager.Instance.FreemiumPerCampaignLevel);
            }
            else
            {
                // Levels 1 to 3 of campaign 1 give half the repeat experience, using integer
                // division (25 becomes 12), and the tutorial repeat freemium.
                if (CampaignManager.Instance.CurrentCampaign == 1 && CampaignManager.Instance.CurrentLevel < 4)
                {
                    PlayerController.Instance.BankExperience(
                        DataManager.Instance.ExperiencePerRepeatedLevel / 2);
                    PlayerController.Instance.BankFreemium(
                        DataManager.Instance.TutorialRepeatFreemium);
                }
                else
                {
                    PlayerController.Instance.BankExperience(
                        DataManager.Instance.ExperiencePerRepeatedLevel);
                    PlayerController.Instance.BankFreemium(
                        DataManager.Instance.FreemiumPerReapeatedLevel);
                }
                // A repeated campaign level banks the repeat premium in both branches above.
                PlayerController.Instance.BankPremium(
                    DataManager.Instance.PremiumPerRepeatedLevel);
            }
        }
        else if (_menuType == AfterActionType.Multiplayer)
        {
            if (_multiplayerWin)
            {
                PlayerController.Instance.BankExperience(
                    DataManager.Instance.ExperiencePerCampaignLevel);
                // A win on a day later than the last recorded win gets the daily premium award;
                // further wins that day get the repeat award. Writing Today into DayOfLastWin
                // below keeps this rule in force.
                if (DataManager.Instance.Today > DataManager.Instance.DayOfLastWin)
                {
                    PlayerController.Instance.BankPremium(
                        DataManager.Instance.DailyMultiplayerPremiumAward);
                }
                else
                {
                    PlayerController.Instance.BankPremium(
                        DataManager.Instance.RepeatMultiplayerPremiumAward);
                }
                PlayerController.Instance.BankFreemium(
                    DataManager.Instance.MultiplayerFreemiumWin);
                DataManager.Instance.DayOfLastWin = DataManager.Instance.Today;
            }
            else
            {
                PlayerController.Instance.BankExperience(
                    DataManager.Instance.ExperiencePerRepeatedLevel);
                PlayerController.Instance.BankFreemium(
                    DataManager.Instance.MultiplayerFreemiumLoss);
            }
        }
        else if (_menuType == AfterActionType.Endless)
        {
            // Endless rewards scale with elapsed seconds. With 430 seconds, minuteTotal is 7 and
            // minuteBonus is capped at 5, so freemium is 5 * EndlessFreemiumMinuteBonus + 7 *
            // EndlessFreemiumPerMinute. Experience is 430 clamped to at most
            // ExperiencePerRepeatedLevel.
            float timeElapsed = LevelManager.Instance.LevelEndTime - 
                LevelManager.Instance.LevelStartTime;
            int minuteTotal = ((int)timeElapsed) / 60;
            int minuteBonus = Mathf.Clamp(minuteTotal, 0, 5);
            int freemiumAward = 0;
            freemiumAward += minuteBonus * DataManager.Instance.EndlessFreemiumMinuteBonus;
            freemiumAward += minuteTotal * DataManager.Instance.EndlessFreemiumPerMinute;
            PlayerController.Instance.BankFreemium(freemiumAward);
            PlayerController.Instance.BankExperience((int)Mathf.Clamp(timeElapsed, 
                                                                      0f, 
                                                                      (float)DataManager.Instance.ExperiencePerRepeatedLevel));
        }
    }

    #endregion
    
    #region Unity Lifecycle
    
    private void Awake()
    {
        LevelManager.Instance.AfterActionMenuLoaded = true;

        // Both concede labels start hidden; ShowConcedeVictory turns one on later.
        if (_player1ConcedeTextObject != null)
        {
            _player1ConcedeTextObject.SetActive(false);
        }

        if (_player2ConcedeTextObject != null)
        {
            _player2ConcedeTextObject.SetActive(false);
        }

        // Closes the multiplayer count gate until outside code opens it.
        MultiplayerMenuCanDoLevelCount = false;
    }

    /// <summary>
    /// The order of steps matters here. Rewards are banked first, then the banks and the current
    /// experience are read for the animations, and RewardBank and the save run only after that.
    /// </summary>
    private void Start()
    {
        // Removes a leftover pause menu so that it does not stay over the results.
        if (PauseMenuController.Instance != null)
        {
            Destroy(PauseMenuController.Instance.gameObject);
        }
        // The next button stays disabled until LevelCountRoutine finishes.
        if (_nextButton != null)
        {
            _nextButton.disable();
        }
       
        // Loads the sounds that the coroutines and Count later play through PlayCachedSound.
        AudioController.Instance.LoadSound("sfx_achievement");
        AudioController.Instance.LoadSound(this._countSound);
        AudioController.Instance.LoadSound(this._starSound);
        AudioController.Instance.LoadSound(this._levelUpSound);
        AudioController.Instance.LoadSound(this._coinSound);

        RewardCurrency();
        _bankedExperience = PlayerController.Instance.ExperienceBank;
        _bankedFreemium = PlayerController.Instance.FreemiumBank;
        _bankedPremium = PlayerController.Instance.PremiumBank;

        // Resets the time scale so that WaitForSeconds in the coroutines and Time.deltaTime in
        // Count advance even if the match ended paused.
        Time.timeScale = 1f;
        // The bar starts at the player's experience as read before RewardBank; LevelCountRoutine
        // then adds the banked experience point by point.
        _experienceCount = PlayerController.Instance.CurrentExperience;
        _nextLevelExperience = PlayerController.Instance.NextLevelExperience;
        float xp = (float)_experienceCount / (float)_nextLevelExperience;
        float newscale = _levelBarScaleThreshold.x + xp * (_levelBarScaleThreshold.y - _levelBarScaleThreshold.x);
        Vector3 barscale = _levelBarTransform.localScale;
        barscale.x = newscale;
        _levelBarTransform.localScale = barscale;
        _textExperience.text = _experienceCount.ToString();
        _textExperienceBg.text = _textExperience.text;
        
        // Campaign and endless results add one to the interstitial counter; ButtonUnpressed checks
        // this counter before showing an interstitial.
        if (_menuType == AfterActionType.Campaign || _menuType == AfterActionType.Endless)
        {
            _textLevelNumber.text = CampaignManager.Instance.CurrentLevel.ToString();
            _textCampaignNumber.text = CampaignManager.Instance.CurrentCampaign.ToString();
            DataManager.Instance.InterstitialCooldown++;
        }
        else
        {
            DataManager.Instance.InterstitialCooldown += 2;  //Multiplayer game displays two interstitials
        }
        // The labels start at zero, and Count rolls them up to the real totals.
        _textEnemiesKilled.text = 0.ToString();
        _textFreemiumEarned.text = 0.ToString();
        _textPremiumEarned.text = 0.ToString();
        _textTowersDestroyed.text = 0.ToString();
        _textPlayerLevel.text = PlayerController.Instance.CurrentLevel.ToString();
        _textExperience.text = _experienceCount.ToString();
        _textExperienceBg.text = _experienceCount.ToString();
        _textExperienceNext.text = _nextLevelExperience.ToString();
        _textExperienceNextBg.text = _textExperienceNext.text;

        PlayerController.Instance.RewardBank();
        LoginManager.Instance.SaveUserCustomData();
        StartCoroutine(WaitAndAppear());
        StartCoroutine(DarkAppear());


        // Awarded towers are added to the player's data and shown in an award window. The window
        // sits under the same parent as the menu, placed in front at local z -20.
        // StartWithAwardRoutine then continues to the stars or the count. If the window has no
        // AwardWindowController, this block starts neither the stars nor the count.
        if (LevelManager.Instance.TowersAwardedOnComplete != null &&
            LevelManager.Instance.TowersAwardedOnComplete.Count > 0 &&
            _awardWindowPrefab != null)
        {
            foreach (string tower in LevelManager.Instance.TowersAwardedOnComplete)
            {
                DataManager.Instance.AddTower(tower);
            }

            GameObject awardWindow = Instantiate(_awardWindowPrefab) as GameObject;
            if (awardWindow != null)
            {
                awardWindow.transform.parent = this.transform.parent;
                Vector3 localpos = awardWindow.transform.localPosition;
                localpos.z = -20;
                awardWindow.transform.localPosition = localpos;
                AwardWindowController awardController = 
                    awardWindow.GetComponent<AwardWindowController>();
                if (awardController != null)
                {
                    awardController.AwardedItems = LevelManager.Instance.TowersAwardedOnComplete;
                    StartCoroutine(StartWithAwardRoutine(awardController));
                }
            }
        }
        else if (_menuType == AfterActionType.Campaign)
        {
            // Without an award, a campaign result shows its stars first, and StarsDisplayRoutine
            // starts the count itself.
            StartCoroutine(StarsDisplayRoutine());
        }
        else if (_menuType == AfterActionType.Endless || _menuType == AfterActionType.Multiplayer)
        {
            StartCoroutine(LevelCountRoutine());
        }

        if (_menuType == AfterActionType.Multiplayer)
        {
            // The player's own name, rank and avatar go into the player 1 or player 2 slot, chosen
            // by MyNumber. An empty avatar name falls back to the default avatar resource.
            string myUsername = FortressGameManager.Instance.UserManager.CurrentUser != null ?
                FortressGameManager.Instance.UserManager.CurrentUser.GamerTag :
                string.Empty;
            string myRankString = string.Empty + DataManager.Instance.PlayerRank;
            string myDeltaString = string.Empty + MyDeltaRank;
			string avatarName = DataManager.Instance.CurrentAvatar.Length > 0 ? DataManager.Instance.CurrentAvatar : "DefaultAvatar";
            GameObject avatar = Instantiate(Resources.Load (avatarName)) as GameObject;
            if (FortressGameManager.Instance.MyNumber == 1)
            {
                _player1Name.text = myUsername;
                _player1RankText.text = myRankString;
                _player1DeltaRankText.text = "("+(MyDeltaRank > 0 ? "+" : string.Empty) + myDeltaString+")";
                avatar.transform.parent = _player1AvatarContainer.transform;
            }
            else
            {
                _player2Name.text = myUsername;
                _player2RankText.text = myRankString;
                _player2DeltaRankText.text = "("+(MyDeltaRank > 0 ? "+" : string.Empty) + myDeltaString+")";
                avatar.transform.parent = _player2AvatarContainer.transform;
            }
            avatar.transform.localPosition = Vector3.zero;
            avatar.transform.localScale = new Vector3(1f, 1f, 1f);
            
            // Against a real opponent, the other slot is filled once RPCManager reports the
            // opponent's stats. The coroutine is started by name so that ShowConcedeVictory can
            // stop it with StopCoroutine("WaitToGetOpponentStats").
            if (!FortressGameManager.Instance.IsMultiplayerAIMatch)
            {
                StartCoroutine("WaitToGetOpponentStats");
            }
            else
            {
                // In an AI match the computer goes into the player 1 slot whatever MyNumber is,
                // with a fixed avatar, name and rank text.
                GameObject aiAvatar = Instantiate(Resources.Load ("OliverAvatar")) as GameObject;
                aiAvatar.transform.parent = _player1AvatarContainer.transform;
                aiAvatar.transform.localPosition = Vector3.zero;
                aiAvatar.transform.localScale = new Vector3(1f, 1f, 1f);
                _player1Name.text = "Computer";
                _player1RankText.text = "992";
            }
        }

        // Multiplayer mode updates the multiplayer board. Otherwise an endless result submits its
        // elapsed seconds, truncated to an int, for the current campaign and level.
        if (FortressGameManager.Instance.CurrentGameMode == GameMode.Multiplayer)
        {
            LeaderBoardController.Instance.UpdateMultiplayerLeaderBoard();
        }
        else if (_menuType == AfterActionType.Endless)
        {
            LeaderBoardController.Instance.UpdateCampaignLeaderBoard(CampaignManager.Instance.CurrentCampaign,
                                                                     CampaignManager.Instance.CurrentLevel,
                                                                     (int)(LevelManager.Instance.LevelEndTime-LevelManager.Instance.LevelStartTime));
        }

    }

    /// <summary>
    /// Polls once per frame until RPCManager says the opponent's stats are set. It then fills the
    /// slot opposite the player's own with the opponent's name, rank, signed delta and avatar.
    /// </summary>
    private IEnumerator WaitToGetOpponentStats()
    {
        RPCManager rpc = RPCManager.Instance;
        while (!rpc.OpponentStatsAreSet)
        {
            yield return null;
        }
        
        GameObject opponentAvatar = Instantiate(Resources.Load (rpc.OpponentAvatarName)) as GameObject;
        if (FortressGameManager.Instance.MyNumber == 1)
        {
            _player2Name.text = rpc.OpponentGamerTag;
            _player2RankText.text = rpc.OpponentRank.ToString();
            _player2DeltaRankText.text = "("+(rpc.OpponentDeltaRank > 0 ? "+" : string.Empty) + rpc.OpponentDeltaRank+")";
            opponentAvatar.transform.parent = _player2AvatarContainer.transform;
        }
        else
        {
            _player1Name.text = rpc.OpponentGamerTag;
            _player1RankText.text = rpc.OpponentRank.ToString();
            _player1DeltaRankText.text = "("+(rpc.OpponentDeltaRank > 0 ? "+" : string.Empty) + rpc.OpponentDeltaRank+")";
            opponentAvatar.transform.parent = _player1AvatarContainer.transform;
        }
        opponentAvatar.transform.localPosition = Vector3.zero;
        opponentAvatar.transform.localScale = new Vector3(1f, 1f, 1f);
    }
  
    /// <summary>
    /// Shows the victory art, marks the game as won, and colours the player's delta text green and
    /// the opponent's red. RewardCurrency reads _multiplayerWin only inside Start, so this must run
    /// before Start for win rewards to be banked. Non-multiplayer menus ignore the call.
    /// </summary>
    public void ShowVictory()
    {
        if (_menuType == AfterActionType.Multiplayer)
        {
            _winLoseSprite.spriteId = _winLoseSprite.GetSpriteIdByName("after_action_victory");
            _multiplayerWin = true;
            if (FortressGameManager.Instance.MyNumber == 1)
            {
                SetPlayerTextMaterial(_greenMaterial, 1);
                SetPlayerTextMaterial(_redMaterial, 2);
            }
            else
            {
                SetPlayerTextMaterial(_redMaterial, 1);
                SetPlayerTextMaterial(_greenMaterial, 2);
            }
        }

    }

    /// <summary>
    /// Handles a win by concession. It first stops the opponent-stats wait so that routine cannot
    /// overwrite these labels. For a ranked match it computes the opponent's rank loss from both
    /// ranks; otherwise the loss is zero. The opponent's new rank shows as old rank plus delta
    /// beside the concede label, and the avatar is placed only if its resource loads. ShowVictory
    /// then sets the sprite, the win flag and the colours.
    /// </summary>
    public void ShowConcedeVictory()
    {
        StopCoroutine("WaitToGetOpponentStats");
        FortressGameManager.RankStatus rankToRank = MultiplayerLoader.CalculateRankStatus(
            RPCManager.Instance.OpponentRank,
            DataManager.Instance.PlayerRank);
        int deltaRank = 0;
        if (FortressGameManager.Instance.IsRankedMatch)
        {
            deltaRank = DataManager.Instance.LoseDeltaRank(rankToRank);
        }
        int newOpponentRank = RPCManager.Instance.OpponentRank + deltaRank;
        UnityEngine.Object opponentAvatarAsset = Resources.Load (RPCManager.Instance.OpponentAvatarName);
        GameObject opponentAvatar = null;
        if (opponentAvatarAsset != null)
        {
            opponentAvatar = Instantiate(Resources.Load (RPCManager.Instance.OpponentAvatarName)) as GameObject;
        }
        if (FortressGameManager.Instance.MyNumber == 1)
        {
            _player2ConcedeTextObject.SetActive(true);
            _player2Name.text = RPCManager.Instance.OpponentGamerTag;
            _player2RankText.text = newOpponentRank.ToString();
            _player2DeltaRankText.text = "(" + deltaRank.ToString() + ")";
            if (opponentAvatar != null)
            {
                opponentAvatar.transform.parent = _player2AvatarContainer.transform;
            }
        }
        else
        {
            _player1ConcedeTextObject.SetActive(true);
            _player1Name.text = RPCManager.Instance.OpponentGamerTag;
            _player1RankText.text = newOpponentRank.ToString();
            _player1DeltaRankText.text = "(" + deltaRank.ToString() + ")";
            if (opponentAvatar != null)
            {
                opponentAvatar.transform.parent = _player1AvatarContainer.transform;
            }
        }
        if (opponentAvatar != null)
        {
            opponentAvatar.transform.localPosition = Vector3.zero;
            opponentAvatar.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        ShowVictory();
    }

    /// <summary>
    /// Mirrors ShowVictory: shows the defeat art, clears the win flag, and colours the player's
    /// delta text red and the opponent's green.
    /// </summary>
    public void ShowLoss()
    {
        if (_menuType == AfterActionType.Multiplayer)
        {
            _winLoseSprite.spriteId = _winLoseSprite.GetSpriteIdByName("after_action_defeat");
            _multiplayerWin = false;
            if (FortressGameManager.Instance.MyNumber == 1)
            {
                SetPlayerTextMaterial(_redMaterial, 1);
                SetPlayerTextMaterial(_greenMaterial, 2);
            }
            else
            {
                SetPlayerTextMaterial(_greenMaterial, 1);
                SetPlayerTextMaterial(_redMaterial, 2);
            }
        }
    }

    /// <summary>
    /// Player 1 selects the first delta label; any other number selects the second.
    /// </summary>
    private void SetPlayerTextMaterial(Material material, int player)
    {
        if (player == 1)
        {
            _player1DeltaRankText.renderer.material = material;
        }
        else
        {
            _player2DeltaRankText.renderer.material = material;
        }
    }

    /// <summary>
    /// Keeps the next button off and waits 0.2 seconds. It then opens the award window and plays
    /// the award sound a frame later. Finally it waits until the window object is destroyed;
    /// Unity's null check is true for destroyed objects.
    /// </summary>
    private IEnumerator StartWithAwardRoutine(AwardWindowController awardController)
    {
        if (_nextButton != null)
        {
            _nextButton.disable();
        }
        yield return new WaitForSeconds(0.2f);
        awardController.StartAwardWindow();
        GameObject awardGameObject = awardController.gameObject;       
        yield return new WaitForEndOfFrame();
        AudioController.Instance.PlayCachedSound("sfx_achievement", 0.1f);
        while (awardGameObject != null)
        {
            yield return null;
        }
        
        // After the award window, the campaign shows stars, and StarsDisplayRoutine starts the
        // level count; the other result types start the count here.
        if (_menuType == AfterActionType.Campaign)
        {
            yield return StartCoroutine(StarsDisplayRoutine());
        }
        else
        {
            yield return StartCoroutine(LevelCountRoutine());
        }
    }

    /// <summary>
    /// Fades the dark overlay in by 0.1 alpha every 0.05 seconds, clamped at 1. From fully clear
    /// this takes ten steps, about half a second.
    /// </summary>
    private IEnumerator DarkAppear()
    {
        Color color = _darkSprite.color;
        while (color.a < 1)
        {
            color.a += 0.1f;
            if (color.a > 1)
            {
                color.a = 1;
            }
            _darkSprite.color = color;
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Delays the menu's appear animation by 0.35 seconds.
    /// </summary>
    private IEnumerator WaitAndAppear()
    {
        yield return new WaitForSeconds(0.35f);
        _appearAnimation.Play();
    }

    /// <summary>
    /// Plays the appear clip backwards from its end, then calls exitMethod after 0.3 seconds, and
    /// exitMethod loads another scene. Resetting the time scale keeps WaitForSeconds from stalling.
    /// The flag is never cleared, so later calls do nothing.
    /// </summary>
    private IEnumerator ReverseAnimationExit(Action exitMethod)
    {
        if (!_isAnimatingOut)
        {
            _isAnimatingOut = true;
            Time.timeScale = 1;
            _appearAnimation[_appearAnimation.clip.name].time = 
                _appearAnimation[_appearAnimation.clip.name].length;
            _appearAnimation[_appearAnimation.clip.name].speed = -1;
            _appearAnimation.Play();

            yield return new WaitForSeconds(0.3f);
            exitMethod();
        }                    
    }

    /// <summary>
    /// Shows the stars stored for the current level one after another, with sound and particles,
    /// then starts the experience count.
    /// </summary>
    private IEnumerator StarsDisplayRoutine()
    {
        if (_nextButton != null)
        {
            _nextButton.disable();
        }

        // LevelProgress is indexed with ten levels per campaign. For example, campaign 2, level 3
        // gives (2 - 1) * 10 + 3 - 1 = 12.
        int campaign = (CampaignManager.Instance.CurrentCampaign - 1) * 10;
        int level = campaign + CampaignManager.Instance.CurrentLevel - 1;
        int stars = DataManager.Instance.LevelProgress[level];
        yield return new WaitForSeconds(1f);

        // The first star appears whatever the stored count is. Stars 2 and 3 follow at 0.5 second
        // intervals when the count is above 1 and above 2. Particles play only for entries the
        // list holds.
        _star1.enabled = true;
        AudioController.Instance.PlayCachedSound(_starSound, 0.1f);
        if (_starParticles.Count>0)
        {
            _starParticles[0].Play();
        }
        if (stars > 1)
        {
            yield return new WaitForSeconds(0.5f);
            _star2.enabled = true;
            AudioController.Instance.PlayCachedSound(_starSound, 0.1f);
            if (_starParticles.Count>1)
            {
                _starParticles[1].Play();
            }
            if (stars > 2)
            {
                yield return new WaitForSeconds(0.5f);
                _star3.enabled = true;
                AudioController.Instance.PlayCachedSound(_starSound, 0.1f);
                if (_starParticles.Count>2)
                {
                    _starParticles[2].Play();
                }
            }
        }
        
        // The count is started rather than yielded, so this routine ends while the count runs.
        StartCoroutine(LevelCountRoutine());
    }
    
    /// <summary>
    /// Count runs every frame alongside the coroutines.
    /// </summary>
    private void Update()
    {
        Count();
    }

    /// <summary>
    /// Shows the rewards for the player's current level in a LevelUpWindow, if there are any. With
    /// no rewards it returns at once and leaves the bar as LevelCountRoutine set it. Otherwise it
    /// sets the bar to a near-empty 0.01 scale and the text to "0", waits one frame before starting
    /// the window, and then waits until the window is destroyed.
    /// </summary>
    private IEnumerator ShowLevelUpRewardsRoutine()
    {
        List<string> rewards = PlayerController.Instance.LevelUpRewards(PlayerController.Instance.CurrentLevel);
        if (rewards.Count == 0)
        {
            yield break;
        }

        GameObject levelupPrefab = Resources.Load("LevelUpWindow") as GameObject;
        GameObject awardWindow = Instantiate(levelupPrefab) as GameObject;
        Vector3 barScale = _levelBarTransform.localScale;
        barScale.x = 0.01f;
        _levelBarTransform.localScale = barScale;
        _textExperience.text = "0";
        _textExperienceBg.text = _textExperience.text;

        AwardWindowController awardWindowScript = 
            awardWindow.GetComponent<AwardWindowController>();
        awardWindowScript.AwardedItems = rewards;

        yield return null;
        awardWindowScript.StartAwardWindow();
        GameObject awardGameObject = awardWindowScript.gameObject;       

        while (awardGameObject != null)
        {
            yield return null;
        }   

        yield return new WaitForEndOfFrame();

    }
    
    /// <summary>
    /// Adds the banked experience onto the bar and enables the next button when done; the stars
    /// path and the award path both end here.
    /// </summary>
    private IEnumerator LevelCountRoutine()
    {
        if (_nextButton != null)
        {
            _nextButton.disable();
        }

        if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
        {
            while (!MultiplayerMenuCanDoLevelCount)
            {
                yield return null;
            }
        }

        // Experience is added one point per step so the bar fills visibly. The point that brings
        // the count to the level cap levels up: it wraps to 0, and the new cap and level are read
        // from the player.
        while (_bankedExperience > 0)
        {

            // Example with 98 of 100 and 3 banked: the steps show 99, then 100, which levels up
            // and shows 0, then 1. The bank then reaches 0 and the loop ends.
            if (_experienceCount < _nextLevelExperience)
            {
                _experienceCount++;
            }
            if (_experienceCount == _nextLevelExperience)
            {
                // The level-up takes no point of its own: the count resets to 0 in the same step,
                // and the bar shows 0.
                _experienceCount = 0;
                _nextLevelExperience = PlayerController.Instance.NextLevelExperience;
                _textExperienceNext.text = _nextLevelExperience.ToString();
                _textExperienceNextBg.text = _textExperienceNext.text;
                _textPlayerLevel.text = PlayerController.Instance.CurrentLevel.ToString();
                AudioController.Instance.PlayCachedSound(_levelUpSound, 0.1f);
                // Yielding pauses the count until the reward window closes.
                yield return StartCoroutine(ShowLevelUpRewardsRoutine());
            }
            float xp = (float)_experienceCount / (float)_nextLevelExperience;
            float newscale = _levelBarScaleThreshold.x + xp * (_levelBarScaleThreshold.y - _levelBarScaleThreshold.x);
            Vector3 barscale = _levelBarTransform.localScale;
            barscale.x = newscale;
            _levelBarTransform.localScale = barscale;
            _textExperience.text = _experienceCount.ToString();
            _textExperienceBg.text = _textExperience.text;
            _bankedExperience--;

            AudioController.Instance.PlayCachedSound(_countSound, 0.0f);

            // WaitForSeconds resumes in a later frame, so the bar gains at most one point per
            // frame.
            yield return new WaitForSeconds(0.01f);
        }

        if (_nextButton != null)
        {
            _nextButton.enable();
        }
    }

    /// <summary>
    /// Fires a tick once per _countCooldownSeconds, and each tick raises every counter that is
    /// below its target by one. The cooldown is subtracted rather than the timer being zeroed, so
    /// leftover time carries over and ticks keep to the interval despite uneven frames.
    /// </summary>
    private void Count()
    {
        _countTimer += Time.deltaTime;
        if (_countTimer >= _countCooldownSeconds)
        {
            _countTimer -= _countCooldownSeconds;
            if (_towersDestroyedCount < LevelManager.Instance.TowersDestroyed)
            {
                _towersDestroyedCount++;
                _textTowersDestroyed.text = _towersDestroyedCount.ToString();
            }
            if (_enemiesKilledCount < LevelManager.Instance.Kills)
            {
                _enemiesKilledCount++;
                _textEnemiesKilled.text = _enemiesKilledCount.ToString();
            }

            // Currency counts advance only while FortressGameManager reports a connection;
            // otherwise they hold.
            if (FortressGameManager.Instance.IsConnected)
            {
                if (_premiumCount < _bankedPremium)
                {
                    _premiumCount++;
                    _textPremiumEarned.text = _premiumCount.ToString();
                }
                if (_freemiumCount < _bankedFreemium)
                {
                    AudioController.Instance.PlayCachedSound(_coinSound, 
                                                             0.1f);
                    _freemiumCount++;
                    _textFreemiumEarned.text = _freemiumCount.ToString();
                }
            }

            if (_menuType == AfterActionType.Endless ||
                _menuType == AfterActionType.Multiplayer)
            {
                // The value is whole seconds of endless or multiplayer play, and the label shows
                // it as minutes and zero-padded seconds, so 65 becomes "1:05". The clock spins
                // while this count is still rising.
                int claimedMinutes = (int)(_menuType == AfterActionType.Endless ? 
                    LevelManager.Instance.LevelEndTime - 
                    LevelManager.Instance.LevelStartTime : 
                    FortressGameManager.Instance.MultiplayerEndTime - 
                    FortressGameManager.Instance.MultiplayerStartTime);
                if (_timeCount < claimedMinutes)
                {
                    _timeCount++;
                    string minutes = string.Empty + _timeCount / 60;
                    string seconds = string.Empty + _timeCount % 60;
                    while (seconds.Length < 2)
                    {
                        seconds = "0" + seconds;
                    }
                    _textLevelTime.text = minutes + ":" + seconds;
                    _clockController.ShouldSpin = true;
                }
                else
                {
                    _clockController.ShouldSpin = false;
                }
            }
        }
    }

    #endregion

    #region IButtonListener
    
    /// <summary>
    /// Presses need no handling; every button action runs on release in ButtonUnpressed.
    /// </summary>
    public override void ButtonPressed (GUIButton button)
    {
    }

    /// <summary>
    /// Resets and removes the tutorial and unloads the level before loading the intro scene.
    /// </summary>
    private void MainMenuButton()
    {
        TutorialManager.ResetTutorial();
        TutorialManager.DestroyInstance();
        CampaignManager.UnloadCurrentLevel();
        Application.LoadLevel("IntroScene");
    }

    /// <summary>
    /// Leaves the match room and resets the game type, mode and AI flag to campaign values before
    /// the next scene loads.
    /// </summary>
    private void ForwardButton()
    {
        MatchMaking.Instance.LeaveRoom();
        FortressGameManager.Instance.CurrentGameType = GameType.Campaign;
        FortressGameManager.Instance.CurrentGameMode = GameMode.Campaign;
        FortressGameManager.Instance.IsMultiplayerAIMatch = false;
        GameOptions.Instance.ResetTimeScale(true);
        TutorialManager.ResetTutorial();
        TutorialManager.DestroyInstance();
        CampaignManager.UnloadCurrentLevel();
        // Campaign, endless and tutorial AI results go to the map; other multiplayer results go to
        // the multiplayer intro scene.
        if (_menuType == AfterActionType.Campaign || 
            _menuType == AfterActionType.Endless ||
            TutorialAIMatch)
        {
            Application.LoadLevel("MapScene");
        }
        else if (_menuType == AfterActionType.Multiplayer)
        {
            Application.LoadLevel("MultiplayerIntroScene");
        }
    }   

    /// <summary>
    /// Logs each release with the menu and button names, then acts on substrings of the button
    /// name. The forward branch does not return, so the later checks still run on the same name.
    /// </summary>
    public override void ButtonUnpressed (GUIButton button)
    {
        Dictionary<string, string> eventParams = new Dictionary<string, string>();
        eventParams.Add("menu name", "After Action Menu");
        eventParams.Add("button name", button.name);
        FlurryLoggingManager.Instance.LogEvent("ButtonPress", eventParams, false);
        if (button.name.Contains("ForwardButton"))
        {
            // An interstitial shows only when LevelProgress[3] is above zero and the cooldown
            // counter is above 1.
            if (DataManager.Instance.LevelProgress[3] > 0 && 
                DataManager.Instance.InterstitialCooldown > 1)
            {
                W3iManager.Instance.ShowInterstitial();
            }
            // The next button is disabled as the exit starts, so it cannot be released a second
            // time.
            StartCoroutine(ReverseAnimationExit(ForwardButton));
            if (_nextButton != null)
            {
                _nextButton.disable();
            }
        }

        if (button.name.Contains("MainMenu"))
        {
            if (DataManager.Instance.LevelProgress[3] > 0 && 
                DataManager.Instance.InterstitialCooldown > 1)
            {
                W3iManager.Instance.ShowInterstitial();
            }
            StartCoroutine(ReverseAnimationExit(MainMenuButton));    
            return;
        }

        if (button.name.Contains("Email"))
        {
            // The screenshot file name is the first eight characters of a new GUID plus ".png".
            FortressSharingManager.Instance.EmailScreenshot(DataManager.Instance.EmailShareSubject, DataManager.Instance.EmailShareMessage, Guid.NewGuid().ToString().Substring(0,8)+".png");
            return;
        }

        if (button.name.Contains("Facebook"))
        {
            FortressSharingManager.Instance.FacebookScreenShare();
            return;
        }

        if (button.name.Contains("Twitter") && Application.platform == RuntimePlatform.Android)
        {
            EtceteraAndroid.showEmailComposer("Enter your email","Check out Battle Bears Fortress","This game is totally awesome!!!",true);
        }
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Clears the flag that Awake set.
    /// </summary>
    public void OnDestroy()
    {
        LevelManager.Instance.AfterActionMenuLoaded = false;
    }

    #endregion
}
