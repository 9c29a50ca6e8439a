using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>ResourceManager: the asset cache the loaders fill from Resources, by priority, over frames.</summary>
public class ResourceManagerTests : FrameLoopTest
{
    public ResourceManagerTests()
    {
        // Each test starts with a "GameManager" object in the scene.
        new GameObject("GameManager");
    }

    static GameObject Asset(string path)
    {
        GameObject prefab = Player.CreatePrefab(path);
        // Registering the prefab under its path is what lets Resources.Load find it.
        Player.Register(path, prefab);
        return prefab;
    }

    [Fact]
    public void LoadsAProfileByPriorityImmediateAndHighAtOnceThenOneAssetAFrame()
    {
        GameObject lanes = Asset("Lanes");
        GameObject map = Asset("Campaign1/Map");
        GameObject spawner = Asset("Spawner");
        GameObject levelManager = Asset("Campaign1/LevelManager1");
        GameObject background = Asset("Campaign1/Background1");
        Profile profile = new Profile();
        // A null path means the asset is loaded by its name.
        profile.Add(new AssetInfo("Lanes", null, Priority.Immediate));
        profile.Add(new AssetInfo("Map", "Campaign1/Map", Priority.High));
        // "Missing" is registered nowhere. It loads as null, and the profile still finishes.
        profile.Add(new AssetInfo("Missing", null, Priority.High));
        profile.Add(new AssetInfo("Spawner", null, Priority.Medium));
        profile.Add(new AssetInfo("LevelManager1", "Campaign1/LevelManager1", Priority.Medium));
        profile.Add(new AssetInfo("Background1", "Campaign1/Background1", Priority.Low));

        ResourceManager manager = ResourceManager.Instance;
        manager.StartCoroutine(manager.Load(profile, false));
        int frames = 0;
        while (!manager.IsHighDone && frames++ < 100) Player.RunFrame();

        Assert.True(manager.IsImmediateDone);
        Assert.Same(lanes, manager.GetObject("Lanes"));
        Assert.Same(map, manager.GetObject("Map"));
        Assert.Null(manager.GetObject("Missing"));
        // Once High is done, Medium assets are still unloaded; they come one a frame after it.
        Assert.Null(manager.GetObject("LevelManager1"));
        Assert.False(manager.IsLowDone);

        while (!manager.IsLowDone && frames++ < 100) Player.RunFrame();

        Assert.True(manager.IsMediumDone);
        Assert.Same(spawner, manager.GetObject("Spawner"));
        Assert.Same(levelManager, manager.GetObject("LevelManager1"));
        Assert.Same(background, manager.GetObject("Background1"));
        // The manager keeps the profile it last loaded.
        Assert.Same(profile, manager.CurrentProfile);
    }

    [Fact]
    public void LoadsASingleResourceOnceAndCachesItByName()
    {
        GameObject highlight = Asset("TileHighlight");

        Object loaded = ResourceManager.Instance.LoadSingleResource(new AssetInfo("TileHighlight", null, Priority.High));
        // The asset is swapped after the first load. A later load still returns the original, so
        // results are cached by name and not reloaded.
        Player.Register("TileHighlight", Player.CreatePrefab("Replaced"));

        Assert.Same(highlight, loaded);
        Assert.Same(highlight, ResourceManager.Instance.LoadSingleResource(new AssetInfo("TileHighlight", null, Priority.High)));
        Assert.Same(highlight, ResourceManager.Instance.GetObject("TileHighlight"));
        // An unknown asset returns null rather than failing.
        Assert.Null(ResourceManager.Instance.LoadSingleResource(new AssetInfo("NoSuchEnemy", null, Priority.Immediate)));
    }
}
