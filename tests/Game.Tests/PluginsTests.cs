using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The game's own uses of the plugins Unity projects carry as source (Photon, tk2d, Prime31, Flurry, W3i).</summary>
public class PluginsTests : FrameLoopTest
{
    public PluginsTests()
    {
        Photon.StandIn.Server.Reset();
    }

    [Fact]
    public void TowerHealthBarShowsDamageInItsSpriteColourThenHides()
    {
        GameObject bar = new GameObject("HealthBar");
        MeshRenderer frame = bar.AddComponent<MeshRenderer>();
        GameObject health = new GameObject("Health");
        health.transform.parent = bar.transform;
        health.AddComponent<MeshRenderer>();
        tk2dSprite healthSprite = health.AddComponent<tk2dSprite>();
        TowerHealthBarController controller = bar.AddComponent<TowerHealthBarController>();
        Inspector.Set(controller, "_healthTransform", health.transform);
        Inspector.Set(controller, "_healthSprite", healthSprite);
        // Colours run from full health to empty: green, yellow, red.
        Inspector.Set(controller, "_maxToMinColors", new List<Color> { new Color(0f, 1f, 0f, 1f), new Color(1f, 1f, 0f, 1f), Color.red });
        // The bar is hidden until health is first set.
        Assert.False(frame.enabled);

        // 20 of 100 health must end on red, the last colour.
        controller.SetHealth(20f, 100f);
        Player.RunFrames(100);

        Assert.True(frame.enabled);
        Assert.Equal(2f, health.transform.localScale.x, 3);
        Assert.Equal(Color.red, healthSprite.color);

        // After 300 more frames the bar hides itself again.
        Player.RunFrames(300);
        Assert.False(frame.enabled);
    }

    [Fact]
    public void CustomGameButtonPlaysItsMapClipAndShortensLongNames()
    {
        GameObject button = new GameObject("GameButton");
        tk2dSpriteAnimation library = button.AddComponent<tk2dSpriteAnimation>();
        library.clips = new[]
        {
            new tk2dSpriteAnimationClip { name = "Field", frames = new[] { new tk2dSpriteAnimationFrame { spriteId = 1 } } },
            new tk2dSpriteAnimationClip { name = "Canyon", frames = new[] { new tk2dSpriteAnimationFrame { spriteId = 2 } } },
            new tk2dSpriteAnimationClip { name = "Jungle", frames = new[] { new tk2dSpriteAnimationFrame { spriteId = 3 } } }
        };
        tk2dAnimatedSprite levelSprite = button.AddComponent<tk2dAnimatedSprite>();
        levelSprite.anim = library;
        TextMesh front = new GameObject("Front").AddComponent<TextMesh>();
        MeshRenderer lockRenderer = new GameObject("Lock").AddComponent<MeshRenderer>();
        MultiplayerGameButton gameButton = button.AddComponent<MultiplayerGameButton>();
        Inspector.Set(gameButton, "_levelAnimatedSprite", levelSprite);
        Inspector.Set(gameButton, "_backgroundSprite", button.AddComponent<tk2dSprite>());
        Inspector.Set(gameButton, "_gameNameTextMeshes", new List<TextMesh> { front });
        Inspector.Set(gameButton, "_lockRenderer", lockRenderer);

        // The "secret" password locks the button. The null password below unlocks it.
        gameButton.Populate("LongGamerTag", MatchMakingMap.Canyon, true, "secret");
        Player.RunFrame();

        Assert.Equal("Canyon", levelSprite.CurrentClip.name);
        // The Canyon clip's only frame uses sprite 2.
        Assert.Equal(2, levelSprite.spriteId);
        // "LongGamerTag" is shown as its first 9 characters plus "...". "Open" is short enough to
        // stay whole. GameName keeps the full name.
        Assert.Equal("LongGamer...", front.text);
        Assert.Equal("LongGamerTag", gameButton.GameName);
        Assert.True(gameButton.IsLocked);

        gameButton.Populate("Open", MatchMakingMap.Jungle, false, null);
        Assert.Equal("Jungle", levelSprite.CurrentClip.name);
        Assert.Equal("Open", front.text);
        Assert.False(gameButton.IsLocked);
    }
}
