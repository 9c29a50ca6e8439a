using System;
using System.Collections.Generic;
using SkyVu.Common.Enums;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using UnityEngine;

/// <summary>
/// The game's leaderboards on the game network: "Multiplayer" (the player's rating) and one per campaign level,
/// named campaign + "_" + level (the seconds survived in its endless mode). It learns which leaderboards the network
/// keeps (<see cref="SetupLeaderBoards"/>), sends the player's scores to them, and fetches every score for the
/// leaderboard menu (<see cref="GetUserLeaderBoards"/>, then <see cref="GetLeaderBoardData"/>).
/// </summary>
public class LeaderBoardController : MonoBehaviour
{
    /// <summary>
    /// One player's score on a leaderboard.
    /// </summary>
    public class UserScore
    {
        public UserScore(string gamertag, int score)
        {
            Gamertag = gamertag;
            Score = score;
        }

        public string Gamertag { get; private set; }

        public int Score { get; private set; }
    }

    /// <summary>
    /// Orders scores best first: the highest score ranks first.
    /// </summary>
    public class UserScoreComparer : IComparer<UserScore>
    {
        public int Compare(UserScore x, UserScore y)
        {
            return y.Score.CompareTo(x.Score);
        }
    }

    /// <summary>
    /// A leaderboard's scores, best first.
    /// </summary>
    public class LeaderBoardData
    {
        public LeaderBoardData(string leaderBoard)
        {
            LeaderBoard = leaderBoard;
            Scores = new List<UserScore>();
        }

        /// <summary>
        /// The leaderboard's name.
        /// </summary>
        public string LeaderBoard { get; private set; }

        public List<UserScore> Scores { get; private set; }
    }

    /// <summary>
    /// The name of the multiplayer rating leaderboard.
    /// </summary>
    private const string MultiplayerLeaderBoard = "Multiplayer";

    private static LeaderBoardController _instance;

    /// <summary>
    /// The network's id of each leaderboard, by name; null until SetupLeaderBoards has had an answer.
    /// </summary>
    private Dictionary<string, int> _leaderBoardIds;

    private bool _isSettingUp;

    /// <summary>
    /// What waits for the leaderboards to be set up (scores to send, fetches).
    /// </summary>
    private List<Action> _afterSetup = new List<Action>();

    private Dictionary<string, LeaderBoardData> _leaderBoards = new Dictionary<string, LeaderBoardData>();

    private event Action _successCallBack;

    private event Action _failureCallBack;

    /// <summary>
    /// Gets the leaderboard controller, making it (kept across scenes) the first time.
    /// </summary>
    public static LeaderBoardController Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject instance = new GameObject("LeaderBoardController");
                _instance = instance.AddComponent<LeaderBoardController>();
                DontDestroyOnLoad(instance);
            }

            return _instance;
        }
    }

    /// <summary>
    /// Raised when GetUserLeaderBoards has fetched the scores.
    /// </summary>
    public event Action SuccessCallBack
    {
        add { _successCallBack += value; }
        remove { _successCallBack -= value; }
    }

    /// <summary>
    /// Raised when GetUserLeaderBoards could not fetch the scores.
    /// </summary>
    public event Action FailureCallBack
    {
        add { _failureCallBack += value; }
        remove { _failureCallBack -= value; }
    }

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Asks the network which leaderboards it keeps, unless that is known or asked already. Calls waiting on it
    /// run once it has answered.
    /// </summary>
    public void SetupLeaderBoards()
    {
        if (_leaderBoardIds != null || _isSettingUp)
        {
            return;
        }

        _isSettingUp = true;
        SkyVuNetworkProxy.Instance.CallService(Services.LeaderBoard, new LeaderBoardEntity { MethodType = (int)MethodTypes.GET }, (json) =>
        {
            _isSettingUp = false;
            _leaderBoardIds = new Dictionary<string, int>();
            List<LeaderBoardEntity> leaderBoards = SkyVuNetworkProxy.Instance.GetEntities<LeaderBoardEntity>(json);
            if (leaderBoards != null)
            {
                foreach (LeaderBoardEntity leaderBoard in leaderBoards)
                {
                    _leaderBoardIds[leaderBoard.Name] = leaderBoard.LeaderBoardId;
                }
            }

            List<Action> waiting = _afterSetup;
            _afterSetup = new List<Action>();
            foreach (Action action in waiting)
            {
                action();
            }
        }, (error) =>
        {
            _isSettingUp = false;
            Debug.Log("LeaderBoardController: leaderboards not set up: " + error);

            // Fetches waiting on the setup fail with it; scores waiting are dropped.
            _afterSetup.Clear();
            if (_failureCallBack != null)
            {
                _failureCallBack();
            }
        });
    }

    /// <summary>
    /// Fetches every score of every leaderboard, then raises SuccessCallBack (or FailureCallBack).
    /// </summary>
    public void GetUserLeaderBoards()
    {
        WhenSetUp(() =>
        {
            SkyVuNetworkProxy.Instance.CallService(Services.UserLeaderBoard, new UserLeaderBoardEntity { MethodType = (int)MethodTypes.GET }, (json) =>
            {
                _leaderBoards.Clear();
                List<UserLeaderBoardEntity> scores = SkyVuNetworkProxy.Instance.GetEntities<UserLeaderBoardEntity>(json);
                if (scores != null)
                {
                    foreach (UserLeaderBoardEntity score in scores)
                    {
                        string name = LeaderBoardName(score.LeaderBoardId);
                        if (name != null)
                        {
                            GetLeaderBoardData(name).Scores.Add(new UserScore(score.GamerTag, score.Score));
                        }
                    }
                }

                foreach (LeaderBoardData leaderBoard in _leaderBoards.Values)
                {
                    leaderBoard.Scores.Sort(new UserScoreComparer());
                }

                if (_successCallBack != null)
                {
                    _successCallBack();
                }
            }, (error) =>
            {
                Debug.Log("LeaderBoardController: scores not fetched: " + error);
                if (_failureCallBack != null)
                {
                    _failureCallBack();
                }
            });
        });
    }

    /// <summary>
    /// Gets the scores of a leaderboard as last fetched (none before a fetch, or for a leaderboard with no scores).
    /// </summary>
    public LeaderBoardData GetLeaderBoardData(string leaderBoard)
    {
        LeaderBoardData data;
        if (!_leaderBoards.TryGetValue(leaderBoard, out data))
        {
            data = new LeaderBoardData(leaderBoard);
            _leaderBoards[leaderBoard] = data;
        }

        return data;
    }

    /// <summary>
    /// Sends the player's multiplayer rating.
    /// </summary>
    public void UpdateMultiplayerLeaderBoard()
    {
        SendScore(MultiplayerLeaderBoard, DataManager.Instance.PlayerRank);
    }

    /// <summary>
    /// Sends the seconds the player lasted in a campaign level's endless mode.
    /// </summary>
    public void UpdateCampaignLeaderBoard(int campaign, int level, int seconds)
    {
        SendScore(campaign + "_" + level, seconds);
    }

    /// <summary>
    /// Sends a score of the signed-in player to a leaderboard; without a signed-in player nothing is sent.
    /// </summary>
    private void SendScore(string leaderBoard, int score)
    {
        UserEntity user = FortressGameManager.Instance.UserManager.CurrentUser;
        if (user == null || user.Catalog == null || user.Catalog.Length < 2)
        {
            return;
        }

        string gamerTag = DataManager.Instance.UserSelectedName;
        WhenSetUp(() =>
        {
            int leaderBoardId;
            if (!_leaderBoardIds.TryGetValue(leaderBoard, out leaderBoardId))
            {
                Debug.Log("LeaderBoardController: the network has no leaderboard " + leaderBoard);
                return;
            }

            UserLeaderBoardEntity entity = new UserLeaderBoardEntity
            {
                UserId = user.UserId,
                Catalog = user.Catalog,
                MethodType = (int)MethodTypes.POST,
                LeaderBoardId = leaderBoardId,
                GamerTag = gamerTag,
                Score = score
            };
            SkyVuNetworkProxy.Instance.CallService(Services.UserLeaderBoard, entity, (json) => { }, (error) =>
            {
                Debug.Log("LeaderBoardController: score not sent to " + leaderBoard + ": " + error);
            });
        });
    }

    /// <summary>
    /// Runs the action now if the leaderboards are set up, else once they are.
    /// </summary>
    private void WhenSetUp(Action action)
    {
        if (_leaderBoardIds != null)
        {
            action();
            return;
        }

        _afterSetup.Add(action);
        SetupLeaderBoards();
    }

    private string LeaderBoardName(int leaderBoardId)
    {
        foreach (KeyValuePair<string, int> leaderBoard in _leaderBoardIds)
        {
            if (leaderBoard.Value == leaderBoardId)
            {
                return leaderBoard.Key;
            }
        }

        return null;
    }
}
