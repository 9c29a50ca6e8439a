using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Menu input as the engine delivers it: GUIController raycasts the mouse or a finger onto GUIButtons, which report
/// to their menu; InteractionController hands touches to the scroll lists.
/// </summary>
public class MenuInputTests : FrameLoopTest
{
    /// <summary>A menu root with its GUI camera (one pixel to one unit, screen centre at the world origin) and its GUIController.</summary>
    static GUIController MakeMenu(IButtonListener listener)
    {
        GameObject camera = new GameObject("Camera");
        camera.transform.parent = listener.transform;
        camera.transform.position = new Vector3(0f, 0f, -100f);
        camera.AddComponent<Camera>();
        GUIController controller = listener.gameObject.AddComponent<GUIController>();
        Inspector.Set(controller, "_listener", listener);
        // Layer 0, the default layer that new GameObjects and these buttons are on.
        Inspector.Set(controller, "layerMask", (LayerMask)(1 << 0));
        return controller;
    }

    static T MakeButton<T>(string name, Transform menu, Vector3 position) where T : GUIButton
    {
        GameObject button = new GameObject(name);
        button.transform.parent = menu;
        button.transform.position = position;
        // A click must land within 30 units across and 20 up or down of the button's centre.
        button.AddComponent<BoxCollider>().size = new Vector3(60f, 40f, 1f);
        return button.AddComponent<T>();
    }

    /// <summary>Presses the left button at a screen point for a frame, then lifts it there for a frame.</summary>
    static void Click(Vector2 screenPoint)
    {
        Player.SetMouse(screenPoint, true);
        Player.RunFrame();
        Player.SetMouse(screenPoint, false);
        Player.RunFrame();
    }

    [Fact]
    public void ClickOnTheErrorPopupsXButtonClosesItAndHandsInputBackToTheMenuBelow()
    {
        GUIController menuBelow = MakeMenu(new GameObject("SkyVuNetworkMainMenu").AddComponent<TempListener>());
        Player.RunFrame();
        SkyVuNetworkErrorPopupController popup = new GameObject("SkyVuNetworkErrorPopup").AddComponent<SkyVuNetworkErrorPopupController>();
        MakeMenu(popup);
        MakeButton<GUIButton>("XButton", popup.transform, new Vector3(200f, 150f, 0f));
        List<PopupMenuController> closed = new List<PopupMenuController>();
        popup.ExitCallBack += closed.Add;
        Player.RunFrame();
        // While the popup is open, the menu below takes no input.
        Assert.False(menuBelow.isActive);

        // The screen centre (512, 384) is the world origin, so the X button at (200, 150) is at
        // screen (712, 534).
        Click(new Vector2(512f + 200f, 384f + 150f));
        Player.RunFrame();

        Assert.Equal(new PopupMenuController[] { popup }, closed);
        Assert.True(popup == null);
        Assert.True(menuBelow.isActive);
    }

    [Fact]
    public void DisabledXButtonLeavesThePopupOpenUntilEnabledAgain()
    {
        FindGameMenuController popup = new GameObject("FindGameMenu").AddComponent<FindGameMenuController>();
        MakeMenu(popup);
        GUIButton xButton = MakeButton<GUIButton>("XButton", popup.transform, new Vector3(-300f, 200f, 0f));
        Player.RunFrame();
        Vector2 onX = new Vector2(512f - 300f, 384f + 200f);

        // A disabled button must swallow the click and leave the popup open.
        xButton.disable();
        Click(onX);
        Player.RunFrame();
        Assert.True(popup != null);
        Assert.True(xButton.isDisabled());

        xButton.enable();
        Click(onX);
        Player.RunFrame();
        Assert.True(popup == null);
    }

    /// <summary>Records what a menu heard from its buttons.</summary>
    class RecordingMenu : IButtonListener
    {
        public readonly List<string> Heard = new List<string>();
        public override void ButtonPressed(GUIButton button) { Heard.Add("pressed " + button.name); }
        public override void ButtonUnpressed(GUIButton button) { Heard.Add("unpressed " + button.name); }
        public override void ButtonReleased(GUIButton button) { Heard.Add("released " + button.name); }
    }

    [Fact]
    public void FingerDraggedAcrossAScrollListMovesItWithinItsBoundsAndDropsThePressedRow()
    {
        GameObject mainCamera = new GameObject("MainCamera");
        mainCamera.transform.position = new Vector3(0f, 0f, -100f);
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<InteractionController>();
        RecordingMenu menu = new GameObject("AchievementsMenu").AddComponent<RecordingMenu>();
        MakeMenu(menu);
        GameObject list = new GameObject("ScrollingObject");
        list.transform.parent = menu.transform;
        MakeButton<GUIButton>("AchievementRow", list.transform, new Vector3(0f, 0f, 0f));
        GUIScrollController scroll = menu.gameObject.AddComponent<GUIScrollController>();
        Inspector.Set(scroll, "_objectsToScroll", new GameObject[] { list });
        // The drag must start inside this 400 by 300 area centred on the origin.
        Inspector.Set(scroll, "_scrollStartArea", new Rect(-200f, -150f, 400f, 300f));
        Inspector.Set(scroll, "_scrollBoundsBottom", 0f);
        Inspector.Set(scroll, "_scrollBoundsTop", 100f);
        Inspector.Set(scroll, "_camera", mainCamera.GetComponent<Camera>());
        Player.RunFrame();

        Player.SetTouches((new Vector2(512f, 384f), Vector2.zero, TouchPhase.Began));
        Player.RunFrame();
        Player.SetTouches((new Vector2(512f, 394f), new Vector2(0f, 10f), TouchPhase.Moved));
        Player.RunFrame();
        // The first 10-pixel move leaves the list where it was.
        Assert.Equal(0f, list.transform.localPosition.y);

        Player.SetTouches((new Vector2(512f, 424f), new Vector2(0f, 30f), TouchPhase.Moved));
        Player.RunFrame();
        // The next 30 pixels bring the list to 45.
        Assert.Equal(45f, list.transform.localPosition.y, 3);

        Player.SetTouches((new Vector2(512f, 504f), new Vector2(0f, 80f), TouchPhase.Moved));
        Player.RunFrame();
        // Another 80 pixels would pass _scrollBoundsTop, so the list stops at 100.
        Assert.Equal(100f, list.transform.localPosition.y, 3);

        Player.SetTouches((new Vector2(512f, 504f), Vector2.zero, TouchPhase.Ended));
        Player.RunFrame();
        Player.SetTouches();
        Player.RunFrame();
        // The row hears pressed and released but never unpressed, so the drag does not count as a
        // click on the row.
        Assert.Equal(new[] { "pressed AchievementRow", "released AchievementRow" }, menu.Heard);
    }
}
