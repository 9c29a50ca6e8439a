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
        Inspector.Set(controller, "_maxToMinColors", new List<Color> { new Color(0f, 1f, 0f, 1f), new Color(1f, 1f, 0f, 1f), Color.red });
        Assert.False(frame.enabled);

        controller.SetHealth(20f, 100f);
        Player.RunFrames(100);

        Assert.True(frame.enabled);
        Assert.Equal(2f, health.transform.localScale.x, 3);
        Assert.Equal(Color.red, healthSprite.color);

        Player.RunFrames(300);
        Assert.False(frame.enabled);
    }
}
