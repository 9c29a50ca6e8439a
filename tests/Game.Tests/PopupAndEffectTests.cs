using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Short-lived objects that time themselves out or move by the frame: popups, effects, arrows.</summary>
public class PopupAndEffectTests : FrameLoopTest
{
    [Fact]
    public void MatchmakingErrorPopupShowsItsMessageAndClosesAfterItsDisplayTimeInRealTimeWhilePaused()
    {
        GameObject prefab = Player.CreatePrefab("MatchMakingErrorPopup");
        GameObject text = new GameObject("ErrorText");
        text.transform.parent = prefab.transform;
        // The popup writes its message into this child TextMesh, so the field has to point at the
        // child and not at the prefab itself.
        Inspector.Set(prefab.AddComponent<MatchMakingErrorPopupMenu>(), "_errorMessage", text.AddComponent<TextMesh>());
        Player.Register("MatchMakingErrorPopup", prefab);
        GameObject menu = new GameObject("MultiplayerMenu");

        GameObject errorPopup = Object.Instantiate(Resources.Load("MatchMakingErrorPopup")) as GameObject;
        errorPopup.transform.parent = menu.transform;
        MatchMakingErrorPopupMenu popup = errorPopup.GetComponent<MatchMakingErrorPopupMenu>();
        popup.ErrorMessage = "Failed to join room.";
        popup.DisplayTime = 1f;
        // With the time scale at zero, scaled time never advances. The popup still closes, so its
        // display time has to be counted in real time.
        Time.timeScale = 0f;

        // After 45 frames the popup is still open and shows the message it was given.
        Player.RunFrames(45);
        Assert.True(popup != null);
        Assert.Equal("Failed to join room.", errorPopup.GetComponentInChildren<TextMesh>().text);
        // The prefab's own text stays empty, because the message goes only to the instance.
        Assert.Equal(string.Empty, text.GetComponent<TextMesh>().text);

        Player.RunFrames(10);
        Assert.True(popup == null);
        // Closing removes only the popup and leaves the menu it was parented to.
        Assert.True(menu != null);
    }

    [Fact]
    public void WormDevourPlacesItsBoxThenRemovesBoxAndItselfAfterTwoSeconds()
    {
        GameObject boxPrefab = Player.CreatePrefab("DevourBox");
        boxPrefab.AddComponent<BoxCollider>();
        GameObject worm = new GameObject("WormDevour");
        worm.transform.position = new Vector3(120f, -40f, -1f);
        Inspector.Set(worm.AddComponent<WormDevourController>(), "_devourBox", boxPrefab);

        // The box appears on the first frame, at the worm's exact position.
        Player.RunFrame();
        GameObject box = GameObject.Find("DevourBox(Clone)");
        Assert.True(box != null);
        Assert.Equal(new Vector3(120f, -40f, -1f), box.transform.position);

        // After 95 frames, both the box and the worm still exist.
        Player.RunFrames(94);
        Assert.True(box != null);
        Assert.True(worm != null);

        // By frame 120, which the test name calls two seconds, both are gone.
        Player.RunFrames(25);
        Assert.True(box == null);
        Assert.True(worm == null);
        // Only the clone is destroyed; the prefab it came from stays.
        Assert.True(boxPrefab != null);
    }

    [Fact]
    public void RainbowProjectileRisesAFixedStepEachFrameAndIsRemovedAboveItsHeight()
    {
        // The projectile starts at y 0.
        GameObject projectile = new GameObject("RainbowProjectile");
        RainbowProjectileController controller = projectile.AddComponent<RainbowProjectileController>();
        Inspector.Set(controller, "_moveSpeed", 10f);
        Inspector.Set(controller, "_destroyYPosition", 95f);

        // At 10 a frame, nine frames bring it to y 90, still below the limit of 95.
        Player.RunFrames(9);
        Assert.Equal(90f, projectile.transform.position.y, 3);
        Assert.True(projectile != null);

        // The tenth frame takes it to 100, which is above 95, so it is removed.
        Player.RunFrame();
        Assert.True(projectile == null);
    }

    [Fact]
    public void HighlightArrowGoesDownToItsLowerBoundThenBouncesBetweenBothBounds()
    {
        GameObject arrow = new GameObject("HighlightArrow");
        arrow.transform.localPosition = new Vector3(0f, 5f, 0f);
        HighlightArrow controller = arrow.AddComponent<HighlightArrow>();
        Inspector.Set(controller, "_upperBound", 10f);
        Inspector.Set(controller, "_lowerBound", 0f);
        Inspector.Set(controller, "_speed", 100f);

        Player.RunFrame();
        // From y 5 the first frame moves it 2 down. It always heads for the lower bound first.
        Assert.Equal(3f, arrow.transform.localPosition.y, 3);

        // Forty frames at a step of 2 cover several full passes of the 10-unit range.
        float lowest = float.MaxValue, highest = float.MinValue;
        for (int i = 0; i < 40; i++)
        {
            Player.RunFrame();
            lowest = Mathf.Min(lowest, arrow.transform.localPosition.y);
            highest = Mathf.Max(highest, arrow.transform.localPosition.y);
        }
        // A turn can overshoot a bound by up to one step, so each range allows 2 past the bound.
        Assert.InRange(lowest, -2f, 0f);
        Assert.InRange(highest, 10f, 12f);
    }

    [Fact]
    public void BouncingArrowShowsItsTapLabelAtTheTextPositionUnlessTextIsTurnedOff()
    {
        // The label prefab holds two TextMeshes, its own and a "Shadow" child, and both must get
        // the text.
        GameObject label = Player.CreatePrefab("ArrowText");
        GameObject shadow = new GameObject("Shadow");
        shadow.transform.parent = label.transform;
        label.AddComponent<TextMesh>();
        shadow.AddComponent<TextMesh>();

        BoucingArrow MakeArrow(string name)
        {
            GameObject arrow = new GameObject(name);
            GameObject textPosition = new GameObject("TextPosition");
            textPosition.transform.parent = arrow.transform;
            textPosition.transform.localPosition = new Vector3(0f, 60f, 0f);
            BoucingArrow bouncing = arrow.AddComponent<BoucingArrow>();
            // Both arrows share the one label prefab. Each shown arrow gets its own instance of
            // it.
            Inspector.Set(bouncing, "_textObject", label);
            Inspector.Set(bouncing, "_textPostionObject", textPosition);
            return bouncing;
        }
        BoucingArrow shown = MakeArrow("Arrow");
        BoucingArrow silent = MakeArrow("SilentArrow");
        silent.DontShowText = true;

        Player.RunFrame();

        Transform shownPosition = shown.transform.Find("TextPosition");
        // The label instance is placed under TextPosition at local zero.
        Assert.Equal(1, shownPosition.childCount);
        Transform text = shownPosition.GetChild(0);
        Assert.Equal(Vector3.zero, text.localPosition);
        Assert.All(text.GetComponentsInChildren<TextMesh>(), mesh => Assert.Equal("Tap!", mesh.text));
        Assert.Equal(2, text.GetComponentsInChildren<TextMesh>().Length);
        // With DontShowText set, no label is made at all.
        Assert.Equal(0, silent.transform.Find("TextPosition").childCount);
    }
}
