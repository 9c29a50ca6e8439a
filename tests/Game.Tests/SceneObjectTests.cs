/*
 * Runs scene-object behaviours through the frame-loop player and checks the result. One test loads
 * a new level and checks that an object carrying DontDestroy and its child survive while an
 * unmarked object is destroyed. The other gives two Dropshadow children the same local position,
 * one under a parent turned 180° about y, and checks after a few frames which of them moved.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Small scene helpers: objects kept across level loads, text shadows.</summary>
public class SceneObjectTests : FrameLoopTest
{
    [Fact]
    public void DontDestroyKeepsItsObjectAndChildrenThroughALevelLoad()
    {
        GameObject kept = new GameObject("AudioController");
        kept.AddComponent<DontDestroy>();
        GameObject child = new GameObject("MusicSource");
        child.transform.parent = kept.transform;
        GameObject menu = new GameObject("MainMenu");

        Application.LoadLevel("MapScene");
        Player.RunFrame();

        Assert.Equal("MapScene", Application.loadedLevelName);
        // Unity's overloaded equality reports destroyed objects as null, so comparing with null
        // rather than using Assert.NotNull tells whether the load destroyed them.
        Assert.True(kept != null);
        Assert.True(child != null);
        Assert.True(menu == null);
    }

    [Fact]
    public void DropshadowMirrorsItsDepthOnlyUnderAParentTurnedRound()
    {
        GameObject turned = new GameObject("TurnedText");
        turned.transform.eulerAngles = new Vector3(0f, 180f, 0f);
        GameObject facing = new GameObject("FacingText");
        Transform MakeShadow(GameObject parent)
        {
            GameObject shadow = new GameObject("Shadow");
            shadow.transform.parent = parent.transform;
            shadow.transform.localPosition = new Vector3(2f, -2f, 1f);
            shadow.AddComponent<Dropshadow>();
            return shadow.transform;
        }
        Transform turnedShadow = MakeShadow(turned);
        Transform facingShadow = MakeShadow(facing);

        Player.RunFrames(3);

        Assert.Equal(new Vector3(2f, -2f, -1f), turnedShadow.localPosition);
        Assert.Equal(new Vector3(2f, -2f, 1f), facingShadow.localPosition);
    }
}
