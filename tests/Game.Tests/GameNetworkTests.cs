using System;
using System.Collections.Generic;
using System.IO;
using SkyVu.StandIn;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The game network's jobs, through the game's own LoginManager, menus and managers, against the
/// service stand-in each test starts on this machine (SKYVU_SERVICE_URL points the game at it).
/// Each device has its own save folder; the game is started afresh to change device.
/// </summary>
public class GameNetworkTests : ServiceTest
{
    static UserEntity CurrentUser { get { return FortressGameManager.Instance.UserManager.CurrentUser; } }

    /// <summary>Starts the game afresh on a device: the first scene's managers (Photon is joined by MatchMaking), the achievements as the inspector lists them.</summary>
    void StartGame(string device, params GameAchievement[] achievements)
    {
        UseDevice(device);
        NetworkManagers(achievements).AddComponent<FriendObserver>();
        Player.RunFrame();
    }

    /// <summary>A first start on a device: the name select menu's gamer tag, then the login manager makes the account and logs in.</summary>
    void SignUp(string device, string gamerTag, params GameAchievement[] achievements)
    {
        StartGame(device, achievements);
        DataManager.Instance.UserSelectedName = gamerTag;
        RunUntil(() => LoginManager.Instance.IsLoggedIn);
    }

    static void RunUntil(Func<bool> done)
    {
        for (int frame = 0; frame < 1000 && !done(); frame++)
        {
            Player.RunFrame();
        }
        Assert.True(done());
    }

    static object Field(object component, string name)
    {
        return component.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(component);
    }

    /// <summary>The main menu turns the friends observer on; the result of its next poll.</summary>
    static FriendObserver PollFriends()
    {
        bool updated = false;
        FriendObserver.Instance.FriendsUpdated += () => updated = true;
        FriendObserver.Instance.ShouldUpdate = true;
        FriendObserver.Instance.ForceUpdate();
        RunUntil(() => updated);
        return FriendObserver.Instance;
    }

    static TextMesh Text(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child.AddComponent<TextMesh>();
    }

    /// <summary>The add-friend popup: the gamer tag typed, AddFriendButton tapped; the message it ends on.</summary>
    static string AddFriend(string gamerTag)
    {
        GameObject popup = new GameObject("AddFriendMenu");
        AddFriendMenuController menu = popup.AddComponent<AddFriendMenuController>();
        TextMesh typed = Text(popup, "GamerTag");
        TextMesh message = Text(popup, "Message");
        TextMesh error = Text(popup, "ErrorMessage");
        Inspector.Set(menu, "_gamerTagText", typed);
        Inspector.Set(menu, "_message", message);
        Inspector.Set(menu, "_errorMessage", error);
        message.gameObject.SetActive(false);
        error.gameObject.SetActive(false);
        Player.RunFrame();

        typed.text = gamerTag;
        menu.ButtonUnpressed(new GameObject("AddFriendButton").AddComponent<GUIButton>());
        RunUntil(() => message.gameObject.activeSelf || error.gameObject.activeSelf);
        UnityEngine.Object.Destroy(popup);
        return message.gameObject.activeSelf ? message.text : error.text;
    }

    [Fact]
    public void AnAccountIsMadeAndLoggedInForTheChosenGamerTagAndATakenTagGetsANewOne()
    {
        SignUp("phone", "Alice");

        UserEntity alice = CurrentUser;
        Assert.Equal("Alice", alice.GamerTag);
        Assert.True(alice.UserId >= 2);
        // The session token is kept with the account for the next start.
        Assert.Equal(alice.Catalog, DataManager.Instance.Cat);
        Assert.Equal(alice.UserId, DataManager.Instance.LoadUserInfo().UserId);

        // Another device asks for the same gamer tag: the service refuses it, the game makes one from it.
        SignUp("tablet", "Alice");

        Assert.NotEqual(alice.UserId, CurrentUser.UserId);
        Assert.StartsWith("Alice", CurrentUser.GamerTag);
        Assert.Equal(14, CurrentUser.GamerTag.Length);
        Assert.Equal(CurrentUser.GamerTag, DataManager.Instance.UserSelectedName);
    }

    [Fact]
    public void LoggingInToAnotherAccountTakesItsPassword()
    {
        SignUp("phone", "Alice");
        int alice = CurrentUser.UserId;
        SignUp("tablet", "Bobby");
        int bob = CurrentUser.UserId;

        // The account prompt answered with Alice's gamer tag and a wrong password: Bob stays logged in.
        LoginManager.Instance.AttemptLoginUser("Alice", "not her password");
        Player.RunFrames(10);
        Assert.Equal(bob, CurrentUser.UserId);
        Assert.Equal("Bobby", DataManager.Instance.UserSelectedName);

        // With the password her account was made with (the device's id), the tablet is Alice's.
        LoginManager.Instance.AttemptLoginUser("Alice", SystemInfo.deviceUniqueIdentifier);
        RunUntil(() => CurrentUser.UserId == alice);
        Assert.Equal("Alice", DataManager.Instance.UserSelectedName);
        Assert.Equal(CurrentUser.Catalog, DataManager.Instance.Cat);
        Assert.Equal(alice, DataManager.Instance.LoadUserInfo().UserId);
    }

    [Fact]
    public void AFriendRequestIsCountedForThePlayerAskedAndAcceptedByAskingBack()
    {
        SignUp("bobs-phone", "Bobby");
        SignUp("alices-phone", "Alice");
        int alice = CurrentUser.UserId;
        Assert.Equal("REQUEST SENT", AddFriend("Bobby"));

        // Bob starts the game again: his session is resumed, and once Photon is in the lobby the
        // friends observer counts Alice's request. Its row shows who asked.
        StartGame("bobs-phone");
        RunUntil(() => CurrentUser != null && PhotonNetwork.connected);
        FriendObserver friends = PollFriends();
        Assert.True(friends.UpdateWasSuccessful);
        Assert.Equal(1, friends.NumberOfBuddyRequests);
        BuddyRequestEntity request = Assert.Single(LoginManager.Instance.BuddyRequests);
        Assert.Equal(alice, request.RequesterUserId);
        GameObject row = new GameObject("BuddyRequestFrame");
        TextMesh tag = Text(row, "GamerTag");
        BuddyRequestFrameController frame = row.AddComponent<BuddyRequestFrameController>();
        Inspector.Set(frame, "_gamerTagTextMeshes", new List<TextMesh> { tag });
        frame.RequestEntity = request;
        RunUntil(() => tag.text == "Alice");

        // Bob asks Alice back: they are friends, and no request is left.
        Assert.Equal("REQUEST SENT", AddFriend("Alice"));
        PollFriends();

        Assert.Equal(0, friends.NumberOfBuddyRequests);
        Assert.Equal("Alice", Assert.Single(LoginManager.Instance.Buddies).BuddyGamerTag);
    }

    [Fact]
    public void WithNobodyLoggedInTheFriendsPollFailsWithoutAnError()
    {
        // No gamer tag chosen yet, so no account: the main menu's friends poll is refused by the service.
        StartGame("new-phone");
        RunUntil(() => PhotonNetwork.connected);

        FriendObserver friends = PollFriends();

        Assert.Null(CurrentUser);
        Assert.False(friends.UpdateWasSuccessful);
        Assert.Equal(0, friends.NumberOfBuddyRequests);
    }

    [Fact]
    public void AddingAFriendNamesAnUnknownTagARequestAlreadySentAndAFriend()
    {
        SignUp("bobs-phone", "Bobby");
        SignUp("alices-phone", "Alice");

        Assert.Equal("INVALID GAMER TAG", AddFriend("Nobody"));
        Assert.Equal("REQUEST SENT", AddFriend("Bobby"));
        Assert.Equal("DUPLICATE REQUEST", AddFriend("Bobby"));

        StartGame("bobs-phone");
        RunUntil(() => CurrentUser != null && CurrentUser.Catalog.Length >= 2);
        Assert.Equal("REQUEST SENT", AddFriend("Alice"));
        Assert.Equal("ALREADY FRIENDS", AddFriend("Alice"));
    }

    [Fact]
    public void TheNewsFeedItemIsShown()
    {
        _server.News.Add(new NewsFeedEntity { NewsFeedId = 2, Title = "Double joules weekend", Body = "All levels pay double." });

        DisplayNewsFeed news = new GameObject("NewsFeed").AddComponent<DisplayNewsFeed>();
        RunUntil(() => Field(news, "_feed") != null);

        NewsFeedEntity feed = (NewsFeedEntity)Field(news, "_feed");
        Assert.Equal("Double joules weekend", feed.Title);
        Assert.Equal("All levels pay double.", feed.Body);
    }

    [Fact]
    public void AnAchievementAwardedReachesThePlayersAchievementsOnTheNetwork()
    {
        _server.Achievements.Add(new AchievementEntity { AchievementId = 7, LabelName = "FirstWin", Title = "First win", Description = "Win a level.", Score = 10 });
        GameAchievement firstWin = new GameAchievement();
        Inspector.Set(firstWin, "_label", "FirstWin");
        SignUp("phone", "Alice", firstWin);
        RunUntil(() => firstWin.AchievementId == 7);

        GameAchievementManager.Instance.AwardAchievement("FirstWin");
        Player.RunFrames(2);

        List<UserAchievementEntity> earned = null;
        FortressGameManager.Instance.AchievementManager.GetUserAchievements(CurrentUser, (list) => earned = list, null);
        RunUntil(() => earned != null);
        Assert.Equal(7, Assert.Single(earned).AchievementId);
        Assert.Contains("FirstWin", DataManager.Instance.PlayerAchievements);
    }

    /// <summary>The leaderboard menu as its prefab holds it: titles, nine rows and the player's own row.</summary>
    static LeaderBoardMenuController OpenLeaderBoard()
    {
        GameObject menuObject = new GameObject("LeaderBoardMenu");
        LeaderBoardMenuController menu = menuObject.AddComponent<LeaderBoardMenuController>();
        foreach (string field in new[] { "_titleTextMeshFront", "_titleTextMeshBack", "_titleBarScoreMesh", "_userNameTextMesh", "_userRankTextMesh", "_userScoreTextMesh" })
        {
            Inspector.Set(menu, field, Text(menuObject, field));
        }
        foreach (string field in new[] { "_rankTextMeshes", "_nameTextMeshes", "_scoreTextMeshes" })
        {
            List<TextMesh> rows = new List<TextMesh>();
            for (int row = 0; row < 9; row++)
            {
                rows.Add(Text(menuObject, field + row));
            }
            Inspector.Set(menu, field, rows);
        }
        Inspector.Set(menu, "_leftButton", new GameObject("LeftButton"));
        Inspector.Set(menu, "_rightButton", new GameObject("RightButton"));
        return menu;
    }

    [Fact]
    public void ARatingSentIsReadBackOnTheLeaderboard()
    {
        SignUp("phone", "Alice");
        // A match ends: the rating goes up and is sent, as the after-action menu does.
        DataManager.Instance.PlayerRank = 1234;
        LeaderBoardController.Instance.UpdateMultiplayerLeaderBoard();
        Player.RunFrames(2);

        LeaderBoardMenuController menu = OpenLeaderBoard();
        TextMesh rank = (TextMesh)Field(menu, "_userRankTextMesh");
        TextMesh score = (TextMesh)Field(menu, "_userScoreTextMesh");
        RunUntil(() => score.text != "----" && score.text != string.Empty);

        Assert.Equal("1234", score.text);
        Assert.Equal("1", rank.text);
        Assert.Equal("Alice", ((List<TextMesh>)Field(menu, "_nameTextMeshes"))[0].text);
    }
}
