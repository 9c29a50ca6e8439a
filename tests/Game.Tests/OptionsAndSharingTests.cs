using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>From the start: the main menu's options menu with the credits, and sharing a screenshot to Facebook.</summary>
public class OptionsAndSharingTests : SaveFolderTest
{
    public OptionsAndSharingTests()
    {
        Boot();
    }

    static void Boot()
    {
        Photon.StandIn.Server.Reset();
        IntroScene.Load();
        // Five frames let the intro scene bring up its menus.
        Player.RunFrames(5);
    }

    /// <summary>A click at a menu position (the screen's centre is the world's origin, a pixel a unit).</summary>
    static void Click(float x, float y)
    {
        Vector2 position = new Vector2(512f + x, 384f + y);
        Player.SetMouse(position, true);
        Player.RunFrame();
        Player.SetMouse(position, false);
        Player.RunFrames(2);
    }

    /// <summary>
    /// These become GUIToggleButtons stored in the menu's field named after them, e.g.
    /// "MusicButton" goes to "_musicButton".
    /// </summary>
    static readonly string[] Switches = { "MusicButton", "SoundButton", "VoiceButton", "DialogueButton" };

    static GameObject Menu<T>(string name, params string[] buttons) where T : IButtonListener
    {
        GameObject prefab = Player.CreatePrefab(name);
        T menu = prefab.AddComponent<T>();
        GUIController controller = prefab.AddComponent<GUIController>();
        Inspector.Set(controller, "_listener", menu);
        Inspector.Set(controller, "layerMask", (LayerMask)1);
        for (int i = 0; i < buttons.Length; i++)
        {
            GameObject button = new GameObject(buttons[i]);
            button.transform.parent = prefab.transform;
            // The buttons form a column at x -300, from y 300 downwards in steps of 60. With six
            // buttons: Music 300, Sound 240, Voice 180, Dialogue 120, Credits 60, X 0.
            button.transform.localPosition = new Vector3(-300f, 300f - 60f * i, 0f);
            button.AddComponent<BoxCollider>().size = new Vector3(100f, 50f, 1f);
            if (Array.IndexOf(Switches, buttons[i]) < 0) button.AddComponent<GUIButton>();
            else Inspector.Set(menu, "_" + char.ToLower(buttons[i][0]) + buttons[i].Substring(1), button.AddComponent<GUIToggleButton>());
        }
        Player.Register(name, prefab);
        return prefab;
    }

    static AudioSource Source(string name)
    {
        return GameObject.Find("AudioController").transform.Find(name).GetComponent<AudioSource>();
    }

    [Fact]
    public void OptionsSwitchMusicAndVoiceOffForGoodOpenTheCreditsAndClose()
    {
        Click(-110f, -60f); // the new player's name popup: OkayButton
        Menu<OptionsMenuController>("OptionsMenu", "MusicButton", "SoundButton", "VoiceButton", "DialogueButton", "CreditsButton", "XButton");
        GameObject credits = Menu<CreditsMenuController>("CreditsMenu", "BackButton");
        GameObject scroll = new GameObject("Scroll");
        scroll.transform.parent = credits.transform;
        GameObject line = Player.CreatePrefab("CreditLine");
        line.AddComponent<TextMesh>();
        Inspector.Set(credits.GetComponent<CreditsMenuController>(), "_scrollObject", scroll.transform);
        Inspector.Set(credits.GetComponent<CreditsMenuController>(), "_textmeshPrefabs", new List<GameObject> { line });
        Inspector.Set(credits.GetComponent<CreditsMenuController>(), "_creditsList", new List<string> { "Thanks" });

        Click(0f, 0f); // the main menu's OptionsButton
        OptionsMenuController options = (OptionsMenuController)UnityEngine.Object.FindObjectOfType(typeof(OptionsMenuController));
        GUIToggleButton music = options.transform.Find("MusicButton").GetComponent<GUIToggleButton>();
        Assert.False(music.IsDown);
        // Music at y 300, then Voice at y 180.
        Click(-300f, 300f);
        Click(-300f, 180f);
        // A switch that is down is a muted channel. Sound (effects) is left untouched.
        Assert.True(music.IsDown);
        Assert.True(Source("Music").mute);
        Assert.True(Source("Voice").mute);
        Assert.False(Source("Effects").mute);

        Click(-300f, 60f);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(CreditsMenuController)));
        Click(-300f, 300f); // the credits' BackButton, in front of the music switch
        Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(CreditsMenuController)));
        Assert.True(GameOptions.Instance.SoundOn);
        Click(-300f, 0f);
        Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(OptionsMenuController)));

        // After a reset and a fresh boot, the switches must come back from the saved options.
        Player.Reset();
        Boot();
        Assert.False(GameOptions.Instance.MusicOn);
        Assert.True(Source("Music").mute);
        Assert.True(Source("Voice").mute);
        Assert.False(Source("Effects").mute);
        Assert.True(GameOptions.Instance.DialogueOn);
    }

    [Fact]
    public void FacebookShareStopsWhenTheLoginFailsAndPostsTheScreenshotOnceSignedIn()
    {
        // Clears images posted by earlier tests.
        Prime31.StandIn.FacebookGraph.PostedImages.Clear();
        FacebookManager facebook = new GameObject("FacebookManager").AddComponent<FacebookManager>();
        EtceteraAndroidManager dialogs = new GameObject("EtceteraAndroidManager").AddComponent<EtceteraAndroidManager>();
        GameObject window = new GameObject("AwardWindow");
        window.SetActive(false);
        AwardWindowController award = window.AddComponent<AwardWindowController>();
        GUIButton share = new GameObject("shareFacebook").AddComponent<GUIButton>();

        award.ButtonUnpressed(share);
        Player.RunFrames(3);
        // The first share ends at the failed login, so nothing is posted.
        facebook.loginFailed("The user cancelled");
        Player.RunFrames(3);

        award.ButtonUnpressed(share);
        Player.RunFrames(3);
        facebook.sessionOpened("token");
        Player.RunFrames(3);
        // The second share only posts after the session opens and Post is pressed in the alert.
        dialogs.alertButtonClicked("Post");
        Player.RunFrames(3);

        byte[] posted = Assert.Single(Prime31.StandIn.FacebookGraph.PostedImages);
        // The posted bytes must be exactly the screenshot file in the data folder.
        Assert.Equal(File.ReadAllBytes(Path.Combine(_dataFolder, "screenShot.png")), posted);
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, posted[..4]);
    }
}
