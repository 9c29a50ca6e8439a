/*
 * Builds asset profiles, which are named assets each tagged Immediate or High priority, and passes
 * them to the resource manager's Load coroutine. The campaign and multiplayer loaders wait on that
 * coroutine's completion flags. A campaign profile adds the shared lanes, spawner and map, then
 * that campaign's data, background and level manager. The multiplayer profile adds both players'
 * maps and lanes, the multiplayer spawner and three level managers.
 */
using UnityEngine;

public class ProfileLoader : MonoBehaviour {

    private Profile _profile;
    private static ProfileLoader _instance;

    /// <summary>
    /// Lazy singleton: the first access adds this component to the scene object named
    /// "GameManager", which must exist then.
    /// </summary>
    public static ProfileLoader Instance {
        get {
            if (_instance == null) {
                _instance = GameObject.Find("GameManager").AddComponent<ProfileLoader>();
            }
            return _instance;
        }
    }

    public void LoadCampaignProfile() {
        LoadCampaignProfile(CampaignManager.Instance.CurrentCampaign);
    }

    /// <summary>
    /// Only campaigns 1, 2 and 3 start loading. Any other number builds the shared entries but
    /// never passes them to the resource manager.
    /// </summary>
    public void LoadCampaignProfile(int campaign) {
        _profile = new Profile();

        _profile.Add(new AssetInfo("Lanes", "Lanes", Priority.Immediate));
        _profile.Add(new AssetInfo("Spawner", "Spawner", Priority.Immediate));
        _profile.Add(new AssetInfo("Map", "Map", Priority.High));

        switch (campaign) {
            case 1:
                LoadCampaign1Profile();
                break;
            case 2:
                LoadCampaign2Profile();
                break;
            case 3:
                LoadCampaign3Profile();
                break;
        }
    }

    /// <summary>
    /// Adds to _profile, so it expects LoadCampaignProfile to have created a fresh profile first.
    /// </summary>
    public void LoadCampaign1Profile() {

        _profile.Add(new AssetInfo("Campaign1", "Campaign1", Priority.Immediate));
        _profile.Add(new AssetInfo("Background1", "Campaign1/Background1", Priority.Immediate));

        _profile.Add(new AssetInfo("LevelManager1", "Campaign1/LevelManager1", Priority.High));

        // The load coroutine runs on this component.
        StartCoroutine(ResourceManager.Instance.Load(_profile, false));
    }

    public void LoadCampaign2Profile() {
        _profile.Add(new AssetInfo("Campaign2", "Campaign2", Priority.Immediate));
        _profile.Add(new AssetInfo("Background2", "Campaign2/Background2", Priority.Immediate));
       
        _profile.Add(new AssetInfo("LevelManager2", "Campaign2/LevelManager2", Priority.High));
        
        StartCoroutine(ResourceManager.Instance.Load(_profile, false));
    }

    public void LoadCampaign3Profile() {
        _profile.Add(new AssetInfo("Campaign3", "Campaign3", Priority.Immediate));
        _profile.Add(new AssetInfo("Background3", "Campaign3/Background3", Priority.Immediate));

        _profile.Add(new AssetInfo("LevelManager3", "Campaign3/LevelManager3", Priority.High));

        StartCoroutine(ResourceManager.Instance.Load(_profile, false));
    }

    public void LoadMultiplayerProfile() {
        _profile = new Profile();

        _profile.Add(new AssetInfo("Player1Map", "Multiplayer/Player1Map", Priority.High));
        _profile.Add(new AssetInfo("Player2Map", "Multiplayer/Player2Map", Priority.High));
        _profile.Add(new AssetInfo("Player1Lanes", "Multiplayer/Player1Lanes", Priority.Immediate));
        _profile.Add(new AssetInfo("Player2Lanes", "Multiplayer/Player2Lanes", Priority.Immediate));
        _profile.Add(new AssetInfo("MultiplayerSpawner", "Multiplayer/MultiplayerSpawner", Priority.Immediate));
        _profile.Add(new AssetInfo("LevelManager1", "Multiplayer/LevelManager1", Priority.High));
        _profile.Add(new AssetInfo("LevelManager2", "Multiplayer/LevelManager2", Priority.High));
        _profile.Add(new AssetInfo("LevelManager3", "Multiplayer/LevelManager3", Priority.High));

        // Here the load coroutine is started on the resource manager itself rather than on this
        // component.
        ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.Load(_profile, false));
    }

    private void LoadEnemyProfile() { }
    private void LoadTowerProfile() { }
    private void LoadHeroProfile() { }
}
