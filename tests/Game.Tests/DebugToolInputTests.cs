using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The developer tools' OnGUI screens as a user drives them through the engine: the console opened on its key,
/// commands typed and sent with Return, and the animation viewer's buttons and toggles clicked.
/// </summary>
public class DebugToolInputTests : FrameLoopTest
{
    /// <summary>Holds a key down for a frame, then lets it go for a frame.</summary>
    static void Press(KeyCode key)
    {
        Player.SetKey(key, true);
        Player.RunFrame();
        Player.SetKey(key, false);
        Player.RunFrame();
    }

    /// <summary>Presses the left button at a point of the GUI (y from the top of the screen) for a frame, then lifts it for a frame.</summary>
    static void Click(float x, float y)
    {
        Player.SetMouse(new Vector3(x, Screen.height - y, 0f), true);
        Player.RunFrame();
        Player.SetMouse(new Vector3(x, Screen.height - y, 0f), false);
        Player.RunFrame();
    }

    /// <summary>Types a line, then sends it with Return.</summary>
    static void Send(string text)
    {
        Player.TypeText(text);
        Player.RunFrame();
        Press(KeyCode.Return);
    }

    [Fact]
    public void ConsoleOpensOnItsKeyRunsTypedCommandsOnReturnAndUpBringsTheLastOneBack()
    {
        using (CampaignBoard board = new CampaignBoard())
        {
            board.StartLevel(1);
            GameObject console = new GameObject("Console");
            console.AddComponent<SpawningCommands>();
            ConsoleDebugger debugger = console.AddComponent<ConsoleDebugger>();
            Player.RunFrame();
            System.Func<int> inLane3 = () => GameObject.FindObjectsOfType(typeof(EnemyBase)).Count(e => ((EnemyBase)e).transform.position.y == CampaignBoard.LaneY(3));
            List<string> history = Inspector.Get<List<string>>(debugger, "_history");

            // Closed, the console takes no typing.
            Send("spawn RedHuggable Point3");
            Assert.Empty(history);

            Press(KeyCode.BackQuote);
            Send("spawn RedHuggable Point3");
            Assert.Equal(1, inLane3());
            Assert.Equal(new[] { "> spawn RedHuggable Point3", "Spawned enemy RedHuggable at spawn point Point3." }, history);

            Press(KeyCode.UpArrow);
            Press(KeyCode.Return);
            Assert.Equal(2, inLane3());

            Send("spawn_everything");
            Assert.Equal("Unknown command: spawn_everything", history.Last());

            // Its key closes it again.
            Press(KeyCode.BackQuote);
            Send("spawn RedHuggable Point3");
            Assert.Equal(2, inLane3());
        }
    }

    [Fact]
    public void AnimationViewerPlaysTheClipClickedPausesAndResumes()
    {
        GameObject go = new GameObject("AnimationViewer");
        tk2dAnimatedSprite sprite = go.AddComponent<tk2dAnimatedSprite>();
        sprite.anim = go.AddComponent<tk2dSpriteAnimation>();
        sprite.anim.clips = Enumerable.Range(0, 3).Select(c => new tk2dSpriteAnimationClip
        {
            name = "Clip" + c,
            fps = 25f,
            frames = Enumerable.Range(0, 4).Select(f => new tk2dSpriteAnimationFrame { spriteId = c * 10 + f }).ToArray()
        }).ToArray();
        AudioClip sound = new AudioClip { name = "Hug" };
        AnimationViewer viewer = go.AddComponent<AnimationViewer>();
        Inspector.Set(viewer, "_animatedSprite", sprite);
        Inspector.Set(viewer, "_audioClips", new[] { sound });
        Player.RunFrame();

        // The Play toggle of the first sound, then the third clip's button.
        Click(Screen.width - 250 + 5 + 10, 50);
        Click(110, 10 + 2 * 40 + 15);
        Assert.Equal(20, sprite.spriteId);
        Assert.True(go.GetComponent<AudioSource>().isPlaying);
        Player.RunFrames(5);
        Assert.InRange(sprite.spriteId, 21, 23);

        // Pause, then Resume, in the same place.
        Click(320, 25);
        int paused = sprite.spriteId;
        Player.RunFrames(10);
        Assert.Equal(paused, sprite.spriteId);
        Click(320, 25);
        Player.RunFrames(5);
        Assert.NotEqual(paused, sprite.spriteId);
    }
}
