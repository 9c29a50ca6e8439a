/*
 * Shows one leaderboard from LeaderBoardController in a fixed grid of nine text rows, in either a
 * friends-only or a global view, with the player's own name, rank and score in a separate row.
 * Start sets titles for a campaign level or for the multiplayer board, then one frame later
 * subscribes to the controller and asks it for the user's leaderboards. When the success callback
 * arrives, SetLeaderBoardData rebuilds the friends list, and UpdateText then fills the rows
 * through SetPlayerData. Button presses switch the view, page through the rows, or step through
 * levels by reading the controller's data again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeaderBoardMenuController : IButtonListener
{
    [SerializeField]
    private TextMesh _titleTextMeshFront;
    [SerializeField]
    private TextMesh _titleTextMeshBack;
    [SerializeField]
    private TextMesh _titleBarScoreMesh;
    [SerializeField]
    private List<TextMesh> _rankTextMeshes;
    [SerializeField]
    private List<TextMesh> _nameTextMeshes;
    [SerializeField]
    private List<TextMesh> _scoreTextMeshes;
    [SerializeField]
    private TextMesh _userNameTextMesh;
    [SerializeField]
    private TextMesh _userRankTextMesh;
    [SerializeField]
    private TextMesh _userScoreTextMesh;
    [SerializeField]
    private GameObject _leftButton;    
    [SerializeField]
    private GameObject _rightButton;   

    /// <summary>
    /// The board as read from the controller; every view and every page is derived from it again on
    /// each refresh.
    /// </summary>
    private LeaderBoardController.LeaderBoardData _leaderBoard;
    private LeaderBoardController.LeaderBoardData _friendsOnlyLeaderBoard;
    /// <summary>
    /// Serves both as the key passed to GetLeaderBoardData and as the switch between showing raw
    /// scores ("Multiplayer") and showing scores as minutes and seconds (any campaign key).
    /// </summary>
    private string _leaderBoardType = "Multiplayer";
    /// <summary>
    /// Level and Campaign stay at -1 unless set before Start runs; leaving either one unset makes
    /// this the multiplayer menu.
    /// </summary>
    private int _level = -1;
    private int _campaign = -1;
    /// <summary>
    /// Zero-based index of the score shown in the first of the nine rows, so row i shows entry i +
    /// _currentLowestRank.
    /// </summary>
    private int _currentLowestRank;
    /// <summary>
    /// The friends-only view is the one shown first.
    /// </summary>
    private bool _isFriendsOnly = true;
    /// <summary>
    /// Stays false until the first data arrives; until then ButtonUnpressed only reacts to the
    /// close button.
    /// </summary>
    private bool _isLoaded;
    /// <summary>
    /// Used with Score / 60 and Score % 60, so a score of 125 is shown as "02:05".
    /// </summary>
    private string _format = "{0:00}:{1:00}";
    /// <summary>
    /// Exposes the private event so that callers can only subscribe and unsubscribe, while invoking
    /// it stays inside ButtonUnpressed.
    /// </summary>
    public event System.Action CloseCallback
    {
        add { _closeCallBack += value; }
        remove { _closeCallBack -= value; }
    }
    private event System.Action _closeCallBack;

    public int Level
    {
        get { return _level; }
        set { _level = value; }
    }
    public int Campaign
    {
        get { return _campaign; }
        set { _campaign = value; }
    }

    /// <summary>
    /// The campaign branch keeps the left and right buttons for stepping through levels; the
    /// multiplayer branch hides them because it has no level to step.
    /// </summary>
    public void Start()
    {
        if (_level != -1 && _campaign != -1)
        {
            _leaderBoardType = _campaign + "_" + _level;
            _titleTextMeshFront.text = "Campaign" + _leaderBoardType;
            _titleTextMeshBack.text = "Campaign" + _leaderBoardType;
            _titleBarScoreMesh.text = "Time";
        }
        else
        {
            _leftButton.SetActive(false);
            _rightButton.SetActive(false);
            _titleTextMeshFront.text = _leaderBoardType;
            _titleTextMeshBack.text = _leaderBoardType;
            _titleBarScoreMesh.text = "Rating";
        }   
       
        StartCoroutine(StartWhenReady());
    }

    private IEnumerator StartWhenReady()
    {
        // Waits one frame before touching LeaderBoardController.Instance.
        yield return null;
        // The handlers are subscribed before the request is made, so that a callback fired during
        // GetUserLeaderBoards is not missed.
        LeaderBoardController.Instance.SuccessCallBack += GetSuccess;
        LeaderBoardController.Instance.FailureCallBack += GetFail;
        LeaderBoardController.Instance.GetUserLeaderBoards();
    }

    private void GetSuccess()
    {
        SetLeaderBoardData(LeaderBoardController.Instance.GetLeaderBoardData(_leaderBoardType));
    }

    /// <summary>
    /// Pass updateLowest as false to keep the current page, as the Up and Down buttons do.
    /// </summary>
    private void SetLeaderBoardData(LeaderBoardController.LeaderBoardData leaderBoard, bool updateLowest = true)
    {
        _leaderBoard = leaderBoard;
        // A new object is built on every refresh, so that entries SetPlayerData added during an
        // earlier refresh are not carried over.
        _friendsOnlyLeaderBoard = new LeaderBoardController.LeaderBoardData(_leaderBoard.LeaderBoard);
        if (_level != -1 && _campaign != -1)
        {
            _leaderBoardType = _campaign + "_" + _level;
            _titleTextMeshFront.text = "Campaign" + _leaderBoardType;
            _titleTextMeshBack.text = "Campaign" + _leaderBoardType;
        }
        
        UpdateText(_isFriendsOnly, updateLowest);
        // Set only after the first full redraw, which unlocks the navigation buttons.
        _isLoaded = true;
    }

    private void GetFail()
    {
    }

    private void GetLeaderBoard()
    {
        SetLeaderBoardData(LeaderBoardController.Instance.GetLeaderBoardData(_leaderBoardType));
    }

    /// <summary>
    /// Fills the player's row and the friends-only list, then, when updateLowest is true, picks the
    /// page that shows the player. The player's row starts out as "--" and "----" in case the name
    /// is not found.
    /// </summary>
    private void SetPlayerData(bool updateLowest = true)
    {
        int userRank = 0;
        _userNameTextMesh.text = DataManager.Instance.UserSelectedName;
        _userRankTextMesh.text = "--";
        _userScoreTextMesh.text = "----";

        // Every global entry whose gamertag matches a buddy is added; a buddy with no entry gets a
        // score of 0, which UpdateText shows as unranked.
        foreach (var buddy in LoginManager.Instance.Buddies)
        {
            bool hasBuddy = false;
            for (int i = 0; i < _leaderBoard.Scores.Count; i++)
            {
                if (_leaderBoard.Scores[i].Gamertag == buddy.BuddyGamerTag)
                {
                    hasBuddy = true;
                    _friendsOnlyLeaderBoard.Scores.Add(_leaderBoard.Scores[i]);
                }
            }

            if (!hasBuddy)
            {
                _friendsOnlyLeaderBoard.Scores.Add(new LeaderBoardController.UserScore(buddy.BuddyGamerTag, 0));
            }
        }

        bool hasUser = false;
        for (int i = 0; i < _leaderBoard.Scores.Count; i++)
        {
            // Only the first entry with the player's name counts. The rank shown is that entry's
            // position in the global list plus one.
            if (!hasUser && DataManager.Instance.UserSelectedName == _leaderBoard.Scores[i].Gamertag)
            {
                hasUser = true;
                _userNameTextMesh.text = _leaderBoard.Scores[i].Gamertag;
                _userRankTextMesh.text = (i + 1).ToString();
                if (_leaderBoardType == "Multiplayer")
                {
                    _userScoreTextMesh.text = _leaderBoard.Scores[i].Score.ToString();
                }
                else
                {
                    _userScoreTextMesh.text = string.Format(_format, _leaderBoard.Scores[i].Score / 60, _leaderBoard.Scores[i].Score % 60);
                }
                userRank = i;
                _friendsOnlyLeaderBoard.Scores.Add(_leaderBoard.Scores[i]);
            }
        }

        if (!hasUser)
        {
            // The player is always listed among friends, with a placeholder score of 0 when absent
            // from the global board.
            _friendsOnlyLeaderBoard.Scores.Add(new LeaderBoardController.UserScore(DataManager.Instance.UserSelectedName, 0));
        }

        // The order comes from UserScoreComparer, and the friends-only ranks are positions in this
        // sorted list.
        _friendsOnlyLeaderBoard.Scores.Sort(new LeaderBoardController.UserScoreComparer());

        if (updateLowest)
        {
            if (!_isFriendsOnly)
            {
                // With nine rows or fewer everything fits on one page. Otherwise the page starts
                // three entries above the player, so the player lands on the fourth row; for
                // example, a player at index 10 gives a start of 7, and rows show ranks 8 to 16.
                if (_leaderBoard.Scores.Count > 9)
                {
                    _currentLowestRank = userRank > 3 ? userRank - 3 : 0;
                }
                else
                {
                    _currentLowestRank = 0;
                }
            }
            else
            {
                if (_friendsOnlyLeaderBoard.Scores.Count > 9)
                {
                    // The global index is replaced by the player's index in the sorted friends
                    // list; if the name appears more than once, the last match wins.
                    for (int i = 0; i < _friendsOnlyLeaderBoard.Scores.Count; i++)
                    {
                        if (DataManager.Instance.UserSelectedName == _friendsOnlyLeaderBoard.Scores[i].Gamertag)
                        {
                            userRank = i;
                        }
                    }

                    _currentLowestRank = userRank > 3 ? userRank - 3 : 0;
                }
                else
                {
                    _currentLowestRank = 0;
                }
            }
        }
    }

    /// <summary>
    /// Nine rows are written on every call; rows past the end of the chosen list are blanked so
    /// that text from an earlier page does not remain.
    /// </summary>
    private void UpdateText(bool friendsOnly, bool updateLowest = true)
    {
        SetPlayerData(updateLowest);
        if (!friendsOnly)
        {
            for (int i = 0; i < 9; i++)
            {
                if (i + _currentLowestRank < _leaderBoard.Scores.Count)
                {
                    _nameTextMeshes[i].text = _leaderBoard.Scores[i + _currentLowestRank].Gamertag;
                    if (_leaderBoardType == "Multiplayer")
                    {
                        _scoreTextMeshes[i].text = _leaderBoard.Scores[i + _currentLowestRank].Score.ToString();
                    }
                    else
                    {
                        _scoreTextMeshes[i].text = string.Format(_format, _leaderBoard.Scores[i + _currentLowestRank].Score / 60, _leaderBoard.Scores[i + _currentLowestRank].Score % 60);
                    }
                    _rankTextMeshes[i].text = (i + 1 + _currentLowestRank).ToString();
                }
                else
                {
                    _nameTextMeshes[i].text = string.Empty;
                    _scoreTextMeshes[i].text = string.Empty;
                    _rankTextMeshes[i].text = string.Empty;
                }
            }
        }
        else
        {
            for (int i = 0; i < 9; i++)
            {
                if (i + _currentLowestRank < _friendsOnlyLeaderBoard.Scores.Count)
                {
                    _nameTextMeshes[i].text = _friendsOnlyLeaderBoard.Scores[i + _currentLowestRank].Gamertag;
                    // A score of 0 marks a buddy or the player without a real entry, so that row
                    // shows dashes instead of a rank.
                    if (_friendsOnlyLeaderBoard.Scores[i + _currentLowestRank].Score == 0)
                    {
                        _scoreTextMeshes[i].text = "----";
                        _rankTextMeshes[i].text = "--";
                    }
                    else
                    {
                        if (_leaderBoardType == "Multiplayer")
                        {
                            _scoreTextMeshes[i].text = _friendsOnlyLeaderBoard.Scores[i + _currentLowestRank].Score.ToString();
                        }
                        else
                        {
                            _scoreTextMeshes[i].text = string.Format(_format, _friendsOnlyLeaderBoard.Scores[i + _currentLowestRank].Score / 60, _friendsOnlyLeaderBoard.Scores[i + _currentLowestRank].Score % 60);
                        }
                        _rankTextMeshes[i].text = (i + 1 + _currentLowestRank).ToString();
                    }
                    // In the friends view the player's rank is replaced by the friends-list
                    // position, but only when the player's row is on the visible page and has a
                    // nonzero score; otherwise the global rank set in SetPlayerData remains.
                    if (_friendsOnlyLeaderBoard.Scores[i + _currentLowestRank].Score != 0 && DataManager.Instance.UserSelectedName == _friendsOnlyLeaderBoard.Scores[i + _currentLowestRank].Gamertag)
                    {
                        _userRankTextMesh.text = (i + 1 + _currentLowestRank).ToString();
                    }
                }
                else
                {
                    _nameTextMeshes[i].text = string.Empty;
                    _scoreTextMeshes[i].text = string.Empty;
                    _rankTextMeshes[i].text = string.Empty;
                }
            }
        }
    }

    public override void ButtonUnpressed(GUIButton button)
    {
        if (_isLoaded)
        {
            // Each handled button returns early, so the close check below runs only for names not
            // listed here, whether or not the data has loaded.
            switch (button.name)
            {
                case "LocalButton":
                    if (!_isFriendsOnly)
                    {
                        // This reset is then overridden, because SetLeaderBoardData is called with
                        // updateLowest true and recomputes the page around the player.
                        _currentLowestRank = 0;
                        _isFriendsOnly = true;
                        SetLeaderBoardData(_leaderBoard);
                    }
                    return;
                case "GlobalButton":
                    if (_isFriendsOnly)
                    {
                        _currentLowestRank = 0;
                        _isFriendsOnly = false;
                        SetLeaderBoardData(_leaderBoard);
                    }
                    return;
                case "UpButton":            
                    // Moves back seven rows, but never below 0; for example, 10 becomes 3, and 5
                    // becomes 0.
                    _currentLowestRank -= _currentLowestRank - 7 <= 0 ? _currentLowestRank : 7;
                    SetLeaderBoardData(_leaderBoard, false);
                    return;
                case "DownButton":
                    if (_isFriendsOnly)
                    {
                        // Moves forward seven rows only while the last visible row is not yet the
                        // last entry, so consecutive pages share two rows. With 20 entries the
                        // start goes 0, 7, 14 and then stays at 14.
                        _currentLowestRank += (_currentLowestRank + 9) >= _friendsOnlyLeaderBoard.Scores.Count ? 0 : 7;
                    }
                    else
                    {
                        _currentLowestRank += (_currentLowestRank + 9) >= _leaderBoard.Scores.Count ? 0 : 7;
                    }
                    SetLeaderBoardData(_leaderBoard, false);
                    return;
                case "LeftButton":
                    // Levels run from 1 to 10 within campaigns 1 to 3; stepping left from level 1
                    // goes to level 10 of the previous campaign, and nothing happens at campaign
                    // 1, level 1.
                    if (_level == 1)
                    {
                        if (_campaign != 1)
                        {
                            _currentLowestRank = 0;
                            _campaign--;
                            _level = 10;
                            _leaderBoardType = _campaign + "_" + _level;
                            // Reads data already held by the controller for the new key; no new
                            // request is made here.
                            GetLeaderBoard();
                        }
                    }
                    else
                    {
                        _currentLowestRank = 0;
                        _level--;
                        _leaderBoardType = _campaign + "_" + _level;
                        GetLeaderBoard();
                    }
                    return;
                case "RightButton":
                    // The mirror of the left button: from level 10 it goes to level 1 of the next
                    // campaign, and it stops at campaign 3, level 10.
                    if (_level == 10)
                    {
                        if (_campaign != 3)
                        {
                            _currentLowestRank = 0;
                            _campaign++;
                            _level = 1;
                            _leaderBoardType = _campaign + "_" + _level;
                            GetLeaderBoard();
                        }
                    }
                    else
                    {
                        _currentLowestRank = 0;
                        _level++;
                        _leaderBoardType = _campaign + "_" + _level;
                        GetLeaderBoard();
                    }
                    return;

            }
        }
        if (button.name.Contains("CloseButton"))
        {
            if (_closeCallBack != null)
            {
                // Subscribers are notified before the menu's game object is destroyed.
                _closeCallBack();
            }
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Removes both handlers so the controller does not call back into a destroyed menu.
    /// </summary>
    public void OnDestroy()
    {
        LeaderBoardController.Instance.SuccessCallBack -= GetSuccess;
        LeaderBoardController.Instance.FailureCallBack -= GetFail;
    }
    
}
