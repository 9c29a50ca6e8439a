using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SkyVu.Common;
using SkyVu.Common.Enums;
using SkyVuEngine.SkyVuNetwork.Client.Entities;

public class SkyVuNetworkMainMenuController : IButtonListener
{
    [SerializeField] private float _achievementSpace = -115f;
    [SerializeField] private Transform _avatarTransform;
    [SerializeField] private Vector2 _avatarSpacing = new Vector2(140f, -140f);
    [SerializeField] private List<TextMesh> _gamerTagText = null;
    [SerializeField] private List<TextMesh> _titleText = null;
    [SerializeField] private TextMesh _newsFeed = null;
    [SerializeField] private GameObject _scrollingObject = null;
    [SerializeField] private GameObject _achievementPrefab = null;
    [SerializeField] private Camera _viewportCamera = null;
    [SerializeField] private GUIScrollController _guiScrollController = null;

    private GameObject _currentAvatar;
    private List<GameObject> _scrollObjects = new List<GameObject>();
    private bool _isPinging = false;
    private GameObject _errorPopup;

    public void HideViewportMenu()
    {
        _viewportCamera.enabled = false;
    }
    public void ShowViewportMenu()
    {
        _viewportCamera.enabled = true;
    }
    private void Start()
    {
        ShowViewportMenu();
        ClearScrollObjects();
        StartCoroutine(DelayStart());
    }

    private IEnumerator DelayStart()
    {
        LoginManager.Instance.UpdateEconomy(false);
        yield return new WaitForSeconds(1f);

       

        //Login error, show popup
        if (LoginManager.Instance.LoginError)
        {
            _viewportCamera.enabled = false;
            _errorPopup = Instantiate(Resources.Load("SkyVuNetworkErrorPopup")) as GameObject;
            _errorPopup.transform.parent = gameObject.transform.parent;
            _errorPopup.transform.localPosition = new Vector3(0f, 0f, -5);
            _errorPopup.GetComponent<SkyVuNetworkErrorPopupController>().ExitCallBack += PopUpExit;
        }

        //Spawn the player avatar
        SpawnPlayerAvatar();

        //Get the user data
        StartCoroutine(WaitForLoginData());

        //Refresh the users username and avatar
        StartCoroutine(ActivelyRefreshUserNameAndAvatar());

        if (!LoginManager.Instance.LoginError)
            ShowNews();
    }

    private IEnumerator ActivelyRefreshUserNameAndAvatar()
    {
        string previousAvatar = DataManager.Instance.CurrentAvatar;

        while (true)
        {
            yield return new WaitForSeconds(1f);
            RefreshUserNameAndAvatar(previousAvatar);
            previousAvatar = DataManager.Instance.CurrentAvatar;
        }
    }

    private void RefreshUserNameAndAvatar(string previousAvatar)
    {
        if (FortressGameManager.Instance.UserManager.CurrentUser != null && FortressGameManager.Instance.UserManager.CurrentUser.Catalog.Length >= 2)
        {
            SetText(_gamerTagText, FortressGameManager.Instance.UserManager.CurrentUser.GamerTag);
        }
        else
        {
            SetText(_gamerTagText, "Loading...");
        }

        if (DataManager.Instance.CurrentAvatar != previousAvatar)
        {
            SpawnPlayerAvatar();
        }
    }

    private IEnumerator WaitForLoginData()
    {
        //Wait for the user to login
        while (!LoginManager.Instance.IsLoggedIn)
            yield return new WaitForSeconds(0.1f);

        UserIsLoggedIn();
    }

    private void UserIsLoggedIn()
    {
        SetText(_gamerTagText, FortressGameManager.Instance.UserManager.CurrentUser.GamerTag);
    }

    private void SetText(List<TextMesh> textList, string text)
    {
        foreach (TextMesh textMesh in textList)
        {
            textMesh.text = text;
        }
    }

    private void ClearScrollObjects()
    {
        foreach (GameObject obj in _scrollObjects)
        {
            Destroy(obj);
        }
        _scrollObjects.Clear();
    }

    private void SpawnPlayerAvatar()
    {
        if (DataManager.Instance.CurrentAvatar != string.Empty)
        {
            if (_currentAvatar != null)
            {
                DestroyImmediate(_currentAvatar);
                _currentAvatar = null;
            }

            GameObject avatar = Resources.Load(DataManager.Instance.CurrentAvatar) as GameObject;
            _currentAvatar = Instantiate(avatar, _avatarTransform.position, Quaternion.identity) as GameObject;
            _currentAvatar.transform.parent = transform;
        }
    }

    private void SpawnAvatars()
    {
        ClearScrollObjects();
        SetText(_titleText, "AVATARS");

        Vector3 spawnPosition = _scrollingObject.transform.position;
        spawnPosition.x += 80;
        spawnPosition.y -= 40;

        for (int i = 0; i < DataManager.Instance.Avatars.Count; i++)
        {
            Vector3 position = spawnPosition;
            position.x += (i % 3) * _avatarSpacing.x;
            position.y += (i / 3) * _avatarSpacing.y;

            string avatarName = DataManager.Instance.Avatars[i];
            GameObject avatar = Resources.Load(avatarName) as GameObject;
            GameObject avatarMenuObject = Instantiate(avatar, position, Quaternion.identity) as GameObject;
            avatarMenuObject.transform.parent = _scrollingObject.transform;
            BoxCollider collider = avatarMenuObject.AddComponent<BoxCollider>();
            avatarMenuObject.AddComponent<GUIButton>();
            avatarMenuObject.name = "avatarBox_" + avatarName;

            collider.size = new Vector3(140f, 140f, 10f);

            _scrollObjects.Add(avatarMenuObject);
        }
        _guiScrollController.ScrollBoundsTop = Mathf.Max((-_guiScrollController.ScrollBoundsBottom + Mathf.Abs(_avatarSpacing.y) * (1 + (DataManager.Instance.Avatars.Count / 3))), 0);
    }
    private void SpawnAchievements()
    {
        ClearScrollObjects();
        SetText(_titleText, "ACHIEVEMENTS");

        List<GameAchievement> userAchievements = GameAchievementManager.Instance.UserAchievements;

        Vector3 spawnPosition = _scrollingObject.transform.position;
        spawnPosition.x += 210.0f;
        spawnPosition.y -= 15.0f;

        for (int i = 0; i < userAchievements.Count; i++)
        {
            GameObject achievement = Instantiate(_achievementPrefab, spawnPosition, Quaternion.identity) as GameObject;
            SkyVuAchievementFrame achievementFrame = achievement.GetComponent<SkyVuAchievementFrame>();
            achievement.transform.parent = _scrollingObject.transform;
            spawnPosition.y += _achievementSpace;

            achievementFrame.Populate(userAchievements[i]);
            _scrollObjects.Add(achievement);
        }

        foreach (GameAchievement userAchievement in GameAchievementManager.Instance.LockedAchievements)
        {
            GameObject lockedAchievement = Instantiate(_achievementPrefab, spawnPosition, Quaternion.identity) as GameObject;
            SkyVuAchievementFrame achievementFrame = lockedAchievement.GetComponent<SkyVuAchievementFrame>();
            lockedAchievement.transform.parent = _scrollingObject.transform;
            spawnPosition.y += _achievementSpace;

            achievementFrame.Populate(userAchievement);
            achievementFrame.Lock();
            _scrollObjects.Add(lockedAchievement);
        }

        _guiScrollController.ScrollBoundsTop = Mathf.Max((-_guiScrollController.ScrollBoundsBottom + Mathf.Abs(_achievementSpace) * _scrollObjects.Count), 0);
    }

    private void SpawnLeaderBoard()
    {
        LeaderBoardController.Instance.SetupLeaderBoards();

        GameObject leaderBoardMenu = Instantiate(Resources.Load("LeaderBoardMenu")) as GameObject;
        LeaderBoardMenuController leaderBoardMenuController = leaderBoardMenu.GetComponent<LeaderBoardMenuController>();

        if (leaderBoardMenuController != null)
        {
            HideViewportMenu();
            leaderBoardMenuController.CloseCallback += ShowViewportMenu;
        }

        leaderBoardMenu.transform.parent = transform.parent;
        leaderBoardMenu.transform.localPosition = new Vector3(0f, 0f, -8f);
    }

    private void ShowStats()
    {
        ClearScrollObjects();
        SetText(_titleText, "PLAYER STATS");

        string userInfoText = "";
        int tutLength = 0;

        for (tutLength = 0; tutLength < DataManager.Instance.LevelProgress.Count; tutLength++)
        {
            if (DataManager.Instance.LevelProgress[tutLength] == 0)
            {
                break;
            }
        }

        float progress = (float)tutLength / (float)DataManager.Instance.LevelProgress.Count;

        userInfoText += "GAME PROGRESS: " + ((int)(progress * 100)).ToString() + "%";
        userInfoText += "\nLEVEL: " + PlayerController.Instance.CurrentLevel.ToString();
        userInfoText += "\nRANK: " + DataManager.Instance.PlayerRank.ToString();
        userInfoText += "\nVS. WINS: " + DataManager.Instance.Wins.ToString();
        userInfoText += "\nVS. LOSSES: " + DataManager.Instance.Losses.ToString();

        AddTextToScrollObject(userInfoText);
        _guiScrollController.ScrollBoundsTop = 0;
        _guiScrollController.ResetScrollPosition();
    }

    private void ShowNews()
    {
        ClearScrollObjects();
        SetText(_titleText, "NEWS");

        GameObject newsPrefab = Resources.Load("WrappedTextMeshesPrefab") as GameObject;
        GameObject spawnedNewsPrefab = Instantiate(newsPrefab) as GameObject;
        spawnedNewsPrefab.transform.parent = _scrollingObject.transform;
        spawnedNewsPrefab.transform.localPosition = new Vector3(50f, 25f, 0f);

        foreach (WrappedTextMesh wrappedTextMesh in spawnedNewsPrefab.GetComponentsInChildren<WrappedTextMesh>())
        {
            wrappedTextMesh.Text = DataManager.Instance.NewsFeed;
        }

        _scrollObjects.Add(spawnedNewsPrefab);
        _guiScrollController.ScrollBoundsTop = 0;
        _guiScrollController.ResetScrollPosition();
    }

    private void SelectAvatar(string buttonName)
    {
        string selectedAvatar = buttonName.Split('_')[1];

        if (selectedAvatar != string.Empty)
        {
            DataManager.Instance.CurrentAvatar = selectedAvatar;
            SpawnPlayerAvatar();
        }
    }

    private void UserButtonPressed()
    {
        if (!_isPinging)
        {
            StartCoroutine("PingSkyVuNetwork");
        }
    }

    private IEnumerator PingSkyVuNetwork()
    {
        _isPinging = true;
        yield return null;
        SkyVuNetworkProxy.Instance.CallService(Services.HelloWorld, (json) => OnHelloWorldSuccess(), (json) => OnHelloWorldError(json));
    }

    private void OnHelloWorldSuccess()
    {
        _viewportCamera.enabled = false;
        ClearScrollObjects();
        Instantiate(Resources.Load("SkyVuUserMenu"));
        _isPinging = false;
    }
    private void OnHelloWorldError(string json)
    {
        _isPinging = false;
        if (_errorPopup == null)
        {
            _viewportCamera.enabled = false;
            _errorPopup = Instantiate(Resources.Load("SkyVuNetworkErrorPopup")) as GameObject;
            _errorPopup.transform.parent = gameObject.transform.parent;
            _errorPopup.transform.localPosition = new Vector3(0f, 0f, -5);
            _errorPopup.GetComponent<SkyVuNetworkErrorPopupController>().ExitCallBack += PopUpExit;
        }
#if UNITY_ANDROID
        EtceteraAndroid.showAlert("Error", "Could not contact SkyVu Network!", "Okay");
#elif UNITY_IOS
        EtceteraBinding.showAlertWithTitleMessageAndButton("Error", "Could not contact SkyVu Network!", "Okay");
#endif
    }

    #region IButtonListener methods

    public override void ButtonUnpressed(GUIButton button)
    {
        switch (button.name)
        {
            case "AchievementButton":
                if (!LoginManager.Instance.LoginError)
                    SpawnAchievements();
                break;
            case "AvatarButton":
                if (!LoginManager.Instance.LoginError)
                    SpawnAvatars();
                break;
            case "StatsButton":
                if (!LoginManager.Instance.LoginError)
                    ShowStats();
                break;
            case "NewsButton":
                if (!LoginManager.Instance.LoginError)
                    ShowNews();
                break;
            case "LeaderBoardsButton":
                SpawnLeaderBoard();
                break;
            case "BackButton":
                if (!_isPinging)
                {
                    Destroy(gameObject);
                }
                break;
            case "UserButton":
                UserButtonPressed();
                break;
            default:
                if (button.name.Contains("avatarBox_"))
                {
                    SelectAvatar(button.name);
                }
                break;
        }
    }

    #endregion

    private void PopUpExit(PopupMenuController popup)
    {
        _viewportCamera.enabled = true;
        _errorPopup = null;
    }

    private void AddTextToScrollObject(string text)
    {
        AddTextToScrollObject(text, new Vector3(50f, 25f, 0f));
    }

    private void AddTextToScrollObject(string text, Vector3 textPosition)
    {
        GameObject newsPrefab = Resources.Load("TextMeshesPrefab") as GameObject;
        GameObject spawnedNewsPrefab = Instantiate(newsPrefab) as GameObject;
        TextMesh[] textMeshes = spawnedNewsPrefab.GetComponentsInChildren<TextMesh>();
        spawnedNewsPrefab.transform.parent = _scrollingObject.transform;
        spawnedNewsPrefab.transform.localPosition = textPosition;
        _scrollObjects.Add(spawnedNewsPrefab);

        foreach (TextMesh textMesh in textMeshes)
        {
            textMesh.text = text;
        }
    }
}
