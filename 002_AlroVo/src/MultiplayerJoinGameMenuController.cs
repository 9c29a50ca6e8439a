/*
 * Lists open multiplayer rooms in pages of entry buttons and lets the player pick and join one.
 * GetGameList reads the room list from PhotonNetwork, drops rooms that shouldn't be shown, and
 * turns the rest into NetGame records in _gameList. PopulatePage then spawns one
 * MultiplayerGameButton per spawn point for the current page. Selecting an entry enables the join
 * button, and joining either opens a password popup for locked rooms or joins through MatchMaking
 * and opens the room menu. Search filters _gameList by name, and a failed join shows an error and
 * reloads the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiplayerJoinGameMenuController : IButtonListener {
    [SerializeField]
    private GameObject _enterPasswordPrefab, _searchBoxPrefab, _roomMenuPrefab;

    [SerializeField]
    private GUIButton _joinGameButton, _leftArrowButton, _rightArrowButton;

    [SerializeField]
    private List<TextMesh> _pagesTextMeshes;

    [SerializeField]
    private GameObject _gameButtonPrefab;

    [SerializeField]
    private Transform _buttonSpawnParent;

    [SerializeField]
    private List<Vector3> _buttonSpawnPoints;
    /// <summary>
    /// This is the zero-based index of the last page, not a page count. With 4 spawn points, 10
    /// games give 10/4 = 2 with remainder 2, so the result is 2 (three pages). 8 games give 2,
    /// minus 1 for the exact fit, so 1. No games give -1. Any value below 1 means a single page, so
    /// callers disable the arrows.
    /// </summary>
    private int _maxPages {
        get {
            int maxPagesNumber = Mathf.CeilToInt(_gameList.Count / _buttonSpawnPoints.Count);
            if((_gameList.Count % _buttonSpawnPoints.Count) == 0)
                maxPagesNumber -= 1;

            return maxPagesNumber;
        }
    }

    /// <summary>
    /// GetGameList overwrites Name, Locked and Map on each instance it adds, and sets password only
    /// when the room has one.
    /// </summary>
    private class NetGame {
        public string Name = System.Guid.NewGuid().ToString();
        public bool Locked = Random.Range(0, 5) > 2;
        public MatchMakingMap Map = (MatchMakingMap)Random.Range(0, 3);

        public string password;
    }

    private MultiplayerGameButton _currentlySelectedGameButton;

    private List<NetGame> _gameList = new List<NetGame>();
    private List<GameObject> _spawnedButtons = new List<GameObject>();

    private int _pageNumber;

    /// <summary>
    /// Fixed names are matched exactly first, so "JoinGameButton" never reaches the default branch.
    /// Any other name containing "Game" is treated as a room entry.
    /// </summary>
    public override void ButtonUnpressed(GUIButton button) {
        switch(button.name) {
            case "XButton":
                Destroy(gameObject);
                break;
            case "RightArrowButton":
                NextPage();
                break;
            case "LeftArrowButton":
                PreviousPage();
                break;
            case "RefreshButton":
                Refresh();
                break;
            case "SearchButton":
                SearchButton();
                break;
            case "JoinGameButton":
                JoinGameButton();
                break;
            default:
                if(button.name.Contains("Game"))
                    SelectGameButton(button);

                break;
        }
    }

    private void JoinGameButton() {
        if(_currentlySelectedGameButton != null) {
            // Locked rooms are not joined here. The popup receives the room's password and
            // compares it with what the player types before joining.
            if(_currentlySelectedGameButton.IsLocked) {
                GameObject enterPasswordGameObject = Instantiate(_enterPasswordPrefab) as GameObject;
                enterPasswordGameObject.transform.parent = transform;
                enterPasswordGameObject.transform.localPosition = new Vector3(0, 0, -2);
                MultiplayerEnterPasswordController multiplayerEnterPasswordController = enterPasswordGameObject.GetComponent<MultiplayerEnterPasswordController>();
                multiplayerEnterPasswordController.Map = _currentlySelectedGameButton.Map;
                multiplayerEnterPasswordController.Password = _currentlySelectedGameButton.Password;
                multiplayerEnterPasswordController.RoomName = _currentlySelectedGameButton.GameName;
                return;
            }
            else {
                // Open rooms are joined at once, and the room menu is stacked at local z -2 in its
                // client view with the chosen map.
                MatchMaking.Instance.JoinCustomRoom(_currentlySelectedGameButton.GameName);

                GameObject roomMenuGameObject = Instantiate(_roomMenuPrefab) as GameObject;
                roomMenuGameObject.transform.parent = transform;
                roomMenuGameObject.transform.localPosition = new Vector3(0, 0, -2);
                MultiplayerRoomMenuController multiplayerRoomMenuController = roomMenuGameObject.GetComponent<MultiplayerRoomMenuController>();
                multiplayerRoomMenuController.ShowThisPlayerAsClient();
                multiplayerRoomMenuController.SetMap(_currentlySelectedGameButton.Map);
            }
        }
    }

    private void SearchButton() {
        GameObject searchBoxGameObject = Instantiate(_searchBoxPrefab) as GameObject;
        searchBoxGameObject.transform.parent = transform;
        searchBoxGameObject.transform.localPosition = new Vector3(0, 0, -2);
        MultiplayerSearchForRoomBox multiplayerSearchForRoomBox = searchBoxGameObject.GetComponent<MultiplayerSearchForRoomBox>();
        // The search box reports back through these two events, and cancelling reloads the
        // unfiltered list.
        multiplayerSearchForRoomBox.SearchCanceled += SearchCanceled;
        multiplayerSearchForRoomBox.SearchQueryEntered += SearchForGames;
    }

    private void SearchCanceled() {
        Refresh();
    }

    /// <summary>
    /// The full list is reloaded first, so each search filters fresh room data rather than the
    /// previous result. Matching is a case-sensitive substring test on Name, which for listed rooms
    /// is the creator's name. The arrows and page 0 are then recomputed for the smaller list.
    /// </summary>
    private void SearchForGames(string searchCriteria) {
        GetGameList();

        List<NetGame> searchedList = new List<NetGame>();
        foreach(NetGame tempGame in _gameList) {
            if(tempGame.Name.Contains(searchCriteria))
                searchedList.Add(tempGame);
        }

        _gameList = searchedList;
        if(_maxPages < 1) {
            _leftArrowButton.disable();
            _rightArrowButton.disable();
        }
        else {
            _leftArrowButton.enable();
            _rightArrowButton.enable();
        }
        PopulatePage(0);
    }

    private void SelectGameButton(GUIButton button) {
        MultiplayerGameButton multiplayerGameButton = button.GetComponent<MultiplayerGameButton>();
        if(multiplayerGameButton != null) {
            // Tapping the selected entry a second time joins it. Tapping a different entry moves
            // the highlight and enables the join button.
            if(_currentlySelectedGameButton != multiplayerGameButton) {
                if(_currentlySelectedGameButton != null)
                    _currentlySelectedGameButton.Deselect();

                _joinGameButton.enable();
                multiplayerGameButton.Select();
                _currentlySelectedGameButton = multiplayerGameButton;
            }
            else {
                JoinGameButton();
            }
        }
    }

    private void Refresh() {
        GetGameList();
    }

    private void GetGameList() {
        _gameList = new List<NetGame>();

        RoomInfo[] roomsList = PhotonNetwork.GetRoomList();
        Debug.Log(roomsList.Length);

        foreach(RoomInfo room in roomsList) {
            // Rooms that carry a "skill" or "invitee" property are left out of this list.
            if(room.customProperties.Contains("skill") || room.customProperties.Contains("invitee")) {
                continue;
            }

            if(room.customProperties.ContainsKey("map")) {
                MatchMakingMap mapLevel = (MatchMakingMap)(int)room.customProperties["map"];

                // Finds the first level whose progress is 0, or the last index if none is zero.
                // For example, progress [5, 3, 0, 0] gives 2. Canyon rooms are listed only when
                // this is at least 10 and Jungle rooms at least 20; Field rooms are always listed.
                int levelProgressIndex = 0;
                for(int i = 0; i < DataManager.Instance.LevelProgress.Count; i++) {
                    levelProgressIndex = i;
                    if(DataManager.Instance.LevelProgress[i] == 0)
                        break;
                }

                if(mapLevel == MatchMakingMap.Canyon) {
                    if(levelProgressIndex < 10) {
                        continue;
                    }
                }
                else if(mapLevel == MatchMakingMap.Jungle) {
                    if(levelProgressIndex < 20) {
                        continue;
                    }
                }
                else if(mapLevel != MatchMakingMap.Field) {
                    Debug.LogError("unknown map: " + mapLevel + ". Did you forget to add it to this list?");
                }
            }

            // Only rooms with a "creatorName" property are listed. The player's own rooms are
            // hidden unless the game manager allows the same gamertag.
            if(room.customProperties.Contains("creatorName")) {
                if(!FortressGameManager.Instance.AllowSameGamertagInMatchmaking && (string)room.customProperties["creatorName"] == DataManager.Instance.UserSelectedName)
                    continue;

                NetGame game = new NetGame();
                game.Name = (string)room.customProperties["creatorName"];
                game.Locked = false;
                game.Map = MatchMakingMap.Field;
                if(room.customProperties.ContainsKey("map")) {
                    game.Map = (MatchMakingMap)(int)room.customProperties["map"];
                }


                if(room.customProperties.ContainsKey("password")) {
                    game.password = (string)room.customProperties["password"];
                    // A room counts as locked only when its password is non-empty.
                    game.Locked = game.password != string.Empty;
                }

                _gameList.Add(game);
            }
        }

        // Every reload resets the arrows the same way a search does and starts again on the first
        // page.
        if(_maxPages < 1) {
            _leftArrowButton.disable();
            _rightArrowButton.disable();
        }
        else {
            _leftArrowButton.enable();
            _rightArrowButton.enable();
        }
        PopulatePage(0);
    }

    private void Start() {
        GetGameList();

        // This is paired with the unsubscribe in OnDestroy, so a destroyed menu stops receiving
        // join failures.
        MatchMaking.Instance.MatchmakingJoinRoomFailed += JoinRoomFailed;
    }

    private void OnDestroy() {
        MatchMaking.Instance.MatchmakingJoinRoomFailed -= JoinRoomFailed;
    }

    private void JoinRoomFailed() {
        GameObject errorPopup = Instantiate(Resources.Load("MatchMakingErrorPopup")) as GameObject;
        errorPopup.transform.parent = transform;
        // The error popup sits at local z -4, not the -2 used for the other popups spawned under
        // this menu.
        errorPopup.transform.localPosition = new Vector3(0, 0, -4);
        MatchMakingErrorPopupMenu matchMakingErrorPopupMenu = errorPopup.GetComponent<MatchMakingErrorPopupMenu>();
        matchMakingErrorPopupMenu.ErrorMessage = "Failed to join room.\nRefreshing room list.";
        Refresh();
    }

    /// <summary>
    /// Destroys the previous page's entries before new ones are spawned; the null branch only
    /// recreates the list.
    /// </summary>
    private void ClearPage() {
        if(_spawnedButtons == null)
            _spawnedButtons = new List<GameObject>();
        else {
            foreach(GameObject game in _spawnedButtons)
                Destroy(game);

            _spawnedButtons.Clear();
        }
    }

    private void PopulatePage(int pageNumber) {
        _joinGameButton.disable();

        ClearPage();

        //If there are no games, then we don't want to do any of this stuff.
        if(_gameList == null || _gameList.Count == 0) {
            foreach(TextMesh pageTextMesh in _pagesTextMeshes)
                pageTextMesh.text = "1 / 1";
            return;
        }

        int firstGameIndex = pageNumber * _buttonSpawnPoints.Count;
        // i walks the spawn points and j walks the games from this page's first one. For example,
        // with 4 points and 6 games, page 1 starts at j = 4 and fills only points 0 and 1.
        for(int i = 0, j = firstGameIndex; i < _buttonSpawnPoints.Count && j < _gameList.Count; i++, j++) {
            GameObject gameGameObject = Instantiate(_gameButtonPrefab) as GameObject;
            gameGameObject.transform.parent = _buttonSpawnParent;
            gameGameObject.transform.localPosition = _buttonSpawnPoints[i];
            MultiplayerGameButton multiplayerGameButton = gameGameObject.GetComponent<MultiplayerGameButton>();
            multiplayerGameButton.Populate(_gameList[j].Name, _gameList[j].Map, _gameList[j].Locked, _gameList[j].password);
            _spawnedButtons.Add(gameGameObject);
        }

        _pageNumber = pageNumber;

        // With 6 games and 4 points the last page index is 1, so page 1 shows "2 / 2".
        foreach(TextMesh pageTextMesh in _pagesTextMeshes)
            pageTextMesh.text = (_pageNumber + 1) + " / " + (_maxPages + 1);
    }

    /// <summary>
    /// Pages wrap around: moving past the last index returns to 0, and PreviousPage goes from 0 to
    /// the last index.
    /// </summary>
    private void NextPage() {
        _pageNumber += 1;
        if(_pageNumber > _maxPages)
            _pageNumber = 0;

        PopulatePage(_pageNumber);
    }

    private void PreviousPage() {
        _pageNumber -= 1;
        if(_pageNumber < 0) {
            _pageNumber = _maxPages;
        }

        PopulatePage(_pageNumber);
    }
}
