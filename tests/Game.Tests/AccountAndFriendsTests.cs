using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SkyVu.StandIn;
using SkyVuEngine.Core.Enums;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// An account used on several devices, and the friends menu of the multiplayer menu, against the service
/// stand-in each test starts. Each device has its own save folder; the game is started afresh to change device,
/// and the tests play the other Photon clients.
/// </summary>
public class AccountAndFriendsTests : ServiceTest
{
    /// <summary>
    /// Each read makes a new GameObject with a new component; the tests use it only to call the
    /// device callbacks (prompt answer, alert button).
    /// </summary>
    static EtceteraAndroidManager Device { get { return new GameObject("EtceteraAndroidManager").AddComponent<EtceteraAndroidManager>(); } }

    /// <summary>Starts the game on a device with the first scene's managers; a saved session is resumed.</summary>
    void StartGame(string device)
    {
        UseDevice(device);
        NetworkManagers().AddComponent<FriendObserver>();
        // The wait ends on either of two outcomes: the selected name is shorter than two
        // characters, or LoggedIn holds, as it does when a saved session is resumed.
        RunUntil(() => DataManager.Instance.UserSelectedName.Length < 2 || LoggedIn());
        RunUntil(() => PhotonNetwork.connected);
    }

    /// <summary>
    /// A user counts as logged in only once its catalog has at least two entries; a null user or a
    /// null catalog gives false.
    /// </summary>
    static bool LoggedIn()
    {
        UserEntity user = FortressGameManager.Instance.UserManager.CurrentUser;
        return user != null && user.Catalog != null && user.Catalog.Length >= 2;
    }

    void SignUp(string device, string gamerTag)
    {
        StartGame(device);
        // The name is set only after StartGame has returned, so the login wait below starts from a
        // running, connected game.
        DataManager.Instance.UserSelectedName = gamerTag;
        RunUntil(() => LoginManager.Instance.IsLoggedIn);
        Player.RunFrames(10);
    }

    static void RunUntil(Func<bool> done)
    {
        // done is checked before each frame, so a condition that already holds runs no frame at
        // all; after 1000 frames the loop gives up and the assert below fails the test.
        for (int frame = 0; frame < 1000 && !done(); frame++)
        {
            Player.RunFrame();
        }
        Assert.True(done());
    }

    /// <summary>The first start on a device: the name popup's existing-account button, answered with a gamer tag and password.</summary>
    void LogInOnNewDevice(string device, string gamerTag, string password)
    {
        UseDevice(device);
        IntroScene.Load();
        Player.RunFrames(5);
        // (622, 324): 110 pixels right of the centre (512, 384) of the default 1024 by 768 screen,
        // and 60 lower in y.
        Vector2 existingButton = new Vector2(512f + 110f, 384f - 60f);
        // The mouse is held down for one frame and released on the next, so the press and the
        // release each reach the button in a frame of their own.
        Player.SetMouse(existingButton, true);
        Player.RunFrame();
        Player.SetMouse(existingButton, false);
        Player.RunFrame();
        // The answer joins the prompt's two fields, gamer tag then password, with "|||".
        Device.twoFieldPromptFinishedWithText(gamerTag + "|||" + password);
    }

    [Fact]
    public void ProgressMadeOnOneDeviceIsThereAfterLoggingInOnAnotherAndTheMainMenuOpens()
    {
        SignUp("phone", "Alice");
        DataManager.Instance.LevelProgress[0] = 3;
        DataManager.Instance.LevelProgress[1] = 2;
        DataManager.Instance.ConsumableFreeze = 4;
        DataManager.Instance.ConsumableCooldown = 5;
        // Progress is saved explicitly here, and two frames run, before the game is started again
        // on the other device.
        LoginManager.Instance.SaveUserCustomData();
        Player.RunFrames(2);

        // In the stub, SystemInfo.deviceUniqueIdentifier depends only on the machine name, so it
        // gives the same value for the phone and the tablet.
        LogInOnNewDevice("tablet", "Alice", SystemInfo.deviceUniqueIdentifier);
        // Waits until the first level's saved value has arrived; the count of 30 is asserted
        // separately, although only two entries were set.
        RunUntil(() => DataManager.Instance.LevelProgress.Count > 0 && DataManager.Instance.LevelProgress[0] == 3);
        Assert.Equal(30, DataManager.Instance.LevelProgress.Count);
        Assert.Equal(2, DataManager.Instance.LevelProgress[1]);
        Assert.Equal(4, DataManager.Instance.ConsumableFreeze);
        Assert.Equal(5, DataManager.Instance.ConsumableCooldown);

        // The tablet's next start opens the main menu on Alice's progress.
        UseDevice("tablet");
        // The tablet is started again, this time without the popup, and must resume Alice's
        // session on its own.
        IntroScene.Load();
        RunUntil(() => DataManager.Instance.LevelProgress[0] == 3);
        Assert.Equal("Alice", DataManager.Instance.UserSelectedName);
        Assert.Equal(GameState.MainMenu, FortressGameManager.Instance.GameState);
    }

    [Fact]
    public void AWrongPasswordShowsThePasswordAlert()
    {
        SignUp("phone", "Alice");
        string log = Logged(() =>
        {
            // The wrong password is a plain string rather than the identifier used for the correct
            // login.
            LogInOnNewDevice("tablet", "Alice", "not her password");
            Player.RunFrames(10);
        });

        // The alert's text is looked for in what Logged returns for the actions above.
        Assert.Contains("EtceteraAndroid.showAlert: Password Error", log);
        Assert.False(LoginManager.Instance.IsLoggedIn);
    }

    /// <summary>
    /// The property names passed to Server.CreateRoom with each room the tests create.
    /// </summary>
    static readonly string[] RoomListing = { "map", "password", "creatorName", "invitee" };

    static GUIButton Button(string name)
    {
        // A lone GUIButton whose GameObject carries the given name; menus here get it through
        // ButtonUnpressed, not through a click.
        return new GameObject(name).AddComponent<GUIButton>();
    }

    /// <summary>The add-friend popup's request for a gamer tag, and its answer.</summary>
    static void AddFriend(string gamerTag)
    {
        GameObject popup = new GameObject("AddFriendMenu");
        AddFriendMenuController menu = popup.AddComponent<AddFriendMenuController>();
        TextMesh typed = CampaignBoard.Child(popup, "GamerTag").AddComponent<TextMesh>();
        TextMesh message = CampaignBoard.Child(popup, "Message").AddComponent<TextMesh>();
        // The popup's text meshes go into the controller's private fields, as a prefab would set
        // them.
        Inspector.Set(menu, "_gamerTagText", typed);
        Inspector.Set(menu, "_message", message);
        Inspector.Set(menu, "_errorMessage", CampaignBoard.Child(popup, "Error").AddComponent<TextMesh>());
        typed.text = gamerTag;
        menu.ButtonUnpressed(Button("AddFriendButton"));
        // The request counts as sent only when the popup's message reads "REQUEST SENT"; the popup
        // is destroyed after that.
        RunUntil(() => message.text == "REQUEST SENT");
        UnityEngine.Object.Destroy(popup);
    }

    /// <summary>Two players become friends: the first asks, the second asks back on its own device.</summary>
    void MakeFriends(string device, string gamerTag, string friendDevice, string friendTag)
    {
        // The first player asks first, then the second asks back from its own device; a single
        // AddFriend, as for Dave below, leaves a pending request.
        StartGame(device);
        AddFriend(friendTag);
        StartGame(friendDevice);
        AddFriend(gamerTag);
    }

    static FriendObserver PollFriends()
    {
        bool updated = false;
        // The handler is attached before ForceUpdate, so an update raised within that call is seen
        // as well.
        FriendObserver.Instance.FriendsUpdated += () => updated = true;
        FriendObserver.Instance.ForceUpdate();
        RunUntil(() => updated);
        return FriendObserver.Instance;
    }

    /// <summary>A prefab with component T whose serialized fields each get a part of their own, as a prefab holds them.</summary>
    static T Prefab<T>(string path) where T : Component
    {
        // Covers only private fields declared on T itself that carry SerializeField; each gets a
        // child named after the field.
        GameObject prefab = Player.CreatePrefab(path);
        Player.Register(path, prefab);
        T component = prefab.AddComponent<T>();
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
            if (!field.IsDefined(typeof(SerializeField), false)) continue;
            GameObject part = CampaignBoard.Child(prefab, field.Name);
            Type type = field.FieldType;
            // For example, a TextMesh field gets a TextMesh added to its child, a GameObject field
            // the child itself, a Transform field the child's transform, and a GameObject[] field
            // an empty array.
            field.SetValue(component,
                type == typeof(GameObject) ? part :
                type == typeof(Transform) ? part.transform :
                type == typeof(GameObject[]) ? new GameObject[0] :
                typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(part, null));
        }
        return component;
    }

    /// <summary>The friends menu as the multiplayer menu's FriendButton opens it, with its rows and the menus it opens.</summary>
    static FriendsMenuController OpenFriendsMenu()
    {
        GameObject buddyFrame = Player.CreatePrefab("BuddyFrame");
        BuddyFrameController buddy = buddyFrame.AddComponent<BuddyFrameController>();
        Inspector.Set(buddy, "_gamerTagTextMeshes", new List<TextMesh>());
        // Press later looks up the InviteButton and AcceptButton children by these exact names.
        GameObject inviteButton = CampaignBoard.Child(buddyFrame, "InviteButton");
        inviteButton.AddComponent<GUIButton>();
        Inspector.Set(buddy, "_inviteButton", inviteButton);
        GameObject requestFrame = Player.CreatePrefab("BuddyRequestFrame");
        Inspector.Set(requestFrame.AddComponent<BuddyRequestFrameController>(), "_gamerTagTextMeshes", new List<TextMesh>());
        CampaignBoard.Child(requestFrame, "AcceptButton").AddComponent<GUIButton>();

        // The chain the invite opens: select menu, then create-room menu, then room menu, each
        // prefab registered by path.
        MultiplayerSelectController select = Prefab<MultiplayerSelectController>("MultiplayerSelectMenu");
        MultiplayerCreateRoomMenuController createRoom = Prefab<MultiplayerCreateRoomMenuController>("CreateGameMenu");
        Inspector.Set(select, "_createGamePrefab", createRoom.gameObject);
        Inspector.Set(createRoom, "_roomMenuPrefab", Prefab<MultiplayerRoomMenuController>("MultiplayerRoomMenu").gameObject);
        Player.Register("DefaultAvatar", Player.CreatePrefab("DefaultAvatar"));

        GameObject menuObject = new GameObject("FriendsMenu");
        // The menu is placed under an Anchor parent rather than at the root.
        menuObject.transform.parent = new GameObject("Anchor").transform;
        FriendsMenuController menu = menuObject.AddComponent<FriendsMenuController>();
        Inspector.Set(menu, "_buddyFramePrefab", buddyFrame);
        Inspector.Set(menu, "_buddyRequestFramePrefab", requestFrame);
        Inspector.Set(menu, "_rowParent", CampaignBoard.Child(menuObject, "Rows").transform);
        return menu;
    }

    static List<T> Rows<T>() where T : Component
    {
        // Every live object of type T, copied into a list so that Find and Count can be used on
        // it.
        return new List<T>((T[])UnityEngine.Object.FindObjectsOfType(typeof(T)));
    }

    static BuddyFrameController FriendRow(string gamerTag)
    {
        // Null when no row shows that gamer tag.
        return Rows<BuddyFrameController>().Find(row => row.GamerTag == gamerTag);
    }

    /// <summary>A button of a row, as the menu's GUIController hands it over.</summary>
    static void Press(FriendsMenuController menu, Component row, string button)
    {
        // The button is found by the child's name under the row and handed to the menu directly.
        menu.ButtonUnpressed(row.transform.Find(button).GetComponent<GUIButton>());
    }

    [Fact]
    public void TheFriendsMenuListsFriendsAndRequestsAcceptsARequestAndInvitesAnOnlineFriend()
    {
        SignUp("carols-phone", "Carol");
        SignUp("daves-phone", "Davey");
        SignUp("bobs-phone", "Bobby");
        SignUp("alices-phone", "Alice");
        MakeFriends("alices-phone", "Alice", "bobs-phone", "Bobby");
        MakeFriends("alices-phone", "Alice", "carols-phone", "Carol");
        StartGame("daves-phone");
        // Dave only asks Alice, so his request is still pending when Alice opens her menu.
        AddFriend("Alice");

        StartGame("alices-phone");
        // Bob is online, hosting a game of his own; Carol is not.
        Photon.StandIn.Server.CreateRoom("Bobby", "Bobby", new Hashtable { { "map", 0 }, { "password", "" }, { "creatorName", "Bobby" } }, RoomListing, 2);
        FriendsMenuController menu = OpenFriendsMenu();
        RunUntil(() => FriendRow("Bobby") != null && FriendRow("Bobby").CanInvite);
        BuddyRequestFrameController request = Assert.Single(Rows<BuddyRequestFrameController>());
        RunUntil(() => request.GamerTag == "Davey");
        // Only Bob and Carol are friend rows at this point; Dave's row is a request.
        Assert.Equal(2, Rows<BuddyFrameController>().Count);
        Assert.False(FriendRow("Carol").CanInvite);

        Press(menu, request, "AcceptButton");
        RunUntil(() => FriendRow("Davey") != null);
        Assert.Empty(Rows<BuddyRequestFrameController>());
        // After the accept there are three buddies: Bob, Carol and Dave.
        Assert.Equal(3, LoginManager.Instance.Buddies.Count);

        // Inviting Bob: the select menu opens the create-room menu, whose room names Bob as its invitee.
        Press(menu, FriendRow("Bobby"), "InviteButton");
        Player.RunFrames(2);
        // Compared with ==, so a destroyed menu counts as null, as is usual for Unity objects.
        Assert.True(menu == null);
        Assert.True(FortressGameManager.Instance.IsInviteMatch);
        MultiplayerCreateRoomMenuController createRoom = (MultiplayerCreateRoomMenuController)UnityEngine.Object.FindObjectOfType(typeof(MultiplayerCreateRoomMenuController));
        createRoom.ButtonUnpressed(Button("CreateRoomButton"));
        RunUntil(() => PhotonNetwork.room != null);
        // The room is named after its creator, and its invitee property carries the invited
        // friend's tag.
        Assert.Equal("Alice", PhotonNetwork.room.name);
        Assert.Equal("Bobby", PhotonNetwork.room.customProperties["invitee"]);
    }

    [Fact]
    public void AFriendsInviteIsCountedAndAnsweredByJoiningTheInvitersRoomOrDeclined()
    {
        SignUp("bobs-phone", "Bobby");
        SignUp("alices-phone", "Alice");
        MakeFriends("alices-phone", "Alice", "bobs-phone", "Bobby");
        // Alice's room inviting Bob, as her create-room menu makes it.
        Hashtable invite = new Hashtable { { "map", 1 }, { "password", "" }, { "creatorName", "Alice" }, { "invitee", "Bobby" } };

        StartGame("bobs-phone");
        Photon.StandIn.Server.CreateRoom("Alice", "Alice", invite, RoomListing, 2);
        // Bob sees Alice's room as one game invite before he opens the menu.
        Assert.Equal(1, PollFriends().NumberOfGameInvites);
        FriendsMenuController menu = OpenFriendsMenu();
        RunUntil(() => FriendRow("Alice") != null && FriendRow("Alice").CanInvite);
        Press(menu, FriendRow("Alice"), "InviteButton");
        // Pressing the inviter's row raises an alert; the device callback answers it, and
        // accepting joins Alice's room.
        Device.alertButtonClicked("Accept");
        RunUntil(() => PhotonNetwork.room != null);
        Assert.Equal("Alice", PhotonNetwork.room.name);
        Assert.Equal("Alice", FortressGameManager.Instance.InviterGamerTag);

        StartGame("bobs-phone");
        Photon.StandIn.Server.CreateRoom("Alice", "Alice", invite, RoomListing, 2);
        menu = OpenFriendsMenu();
        RunUntil(() => FriendRow("Alice") != null && FriendRow("Alice").CanInvite);
        Press(menu, FriendRow("Alice"), "InviteButton");
        // Declining leaves no invite counted and no room joined.
        Device.alertButtonClicked("Decline");
        Assert.Equal(0, PollFriends().NumberOfGameInvites);
        Assert.Null(PhotonNetwork.room);
    }
}
