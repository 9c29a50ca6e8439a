/*
 * Loads Unity objects and caches them by name in one dictionary, filled from Resources or from
 * asset bundles and read back through GetObject. Load is a coroutine that walks a profile's tiers
 * from Immediate to Low, setting each tier's done flag only after that tier finishes, so callers
 * can poll the flags to see what is ready. When profiles are switched without keeping, the old
 * profile's names are dropped from the cache first. Instance creates one component lazily on the
 * GameManager object and reuses it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ResourceManager : MonoBehaviour {

    private Profile _currentProfile;
    private Dictionary<string, Object> _resources = new Dictionary<string, Object>();
    private Dictionary<string, AssetBundle> _assetBundles = new Dictionary<string, AssetBundle>();

    private bool _immediateDone = false;
    private bool _highDone = false;
    private bool _mediumDone = false;
    private bool _lowDone = false;

    private bool _assetLoaded = false;

    public ResourceManager() {    
    }

	//-------------------
	//Instance
	//-------------------
	static ResourceManager _instance = null;
	public static ResourceManager Instance
	{
		get
		{
			if( _instance == null )
			{
				// Requires a scene object named exactly GameManager; the component is added to it
				// on first access.
				_instance = GameObject.Find( "GameManager" ).AddComponent<ResourceManager>();
			}
			return _instance;
		}
	}
    
    public Profile CurrentProfile
    {
        set { _currentProfile = value; }
        get { return _currentProfile; }      
    }

    public bool IsImmediateDone
    {
        get { return _immediateDone; }
    }

    public bool IsHighDone
    {
        get { return _highDone; }
    }

    public bool IsMediumDone
    {
        get { return _mediumDone; }
    }

    public bool IsLowDone
    {
        get { return _lowDone; }
    }

    public Dictionary<string, AssetBundle> AssetBundles
    {
        get { return _assetBundles; }
    }

    public bool AssetLoaded
    {
        get { return _assetLoaded; }
    }

    public Object GetObject(string name)
    {
        // Returns null for names never loaded or already unloaded.
        Object value;
        if (_resources.TryGetValue(name, out value))
        {
            return value;
        }

        return null;
    }

    private void Reset()
    {
        _immediateDone = false;
        _highDone = false;
        _mediumDone = false;
        _lowDone = false;

        _assetLoaded = false;
    }

    public IEnumerator Load(Profile profile, bool keepAndLoad)
    {
        // Clearing the flags first means pollers see every tier as unfinished until this run
        // reaches it.
        Reset();

        //Load new Profile and destroy current Profile if keepAndLoad = false
        if (_currentProfile != null && !keepAndLoad)
        {
            // Removes the cache entries named by the old profile, so names shared with the new
            // profile are loaded again from Resources; with keepAndLoad true, the old objects stay
            // and only missing names load.
            DestroyAndLoad(profile);
        }

        _currentProfile = profile;

        // Each tier finishes before the next starts; a Medium tier of three assets, for example,
        // spans at least three frames before IsMediumDone turns true.
        yield return StartCoroutine(Load(Priority.Immediate));
        _immediateDone = true;

        yield return StartCoroutine(Load(Priority.High));
        _highDone = true;

        yield return StartCoroutine(Load(Priority.Medium));
        _mediumDone = true;

        yield return StartCoroutine(Load(Priority.Low));
        _lowDone = true;
    }

    public void LoadFromAssetBundle(AssetBundle assetBundle, System.Type[] types)
    {
        _assetLoaded = false;
        Object[] assets = assetBundle.LoadAll();


        // A bundle is registered once under its name; a later bundle with the same name is not
        // stored, but its assets are still scanned.
        if (!_assetBundles.ContainsKey(assetBundle.name))
            _assetBundles.Add(assetBundle.name, assetBundle);
        
        foreach (Object obj in assets)
        {
            for (int i = 0; i < types.Length; i++)
            {
                // Matching uses the exact runtime type, so subclasses of a requested type are
                // skipped; the first object cached under a name wins.
                if (obj.GetType() == types[i] &&
                    obj.name != "PinkHuggable" &&
                    !_resources.ContainsKey(obj.name))
                {
                    _resources.Add(obj.name, obj);
                   
                }
            }
         }
        _assetLoaded = true;
    }

    public void LoadFromAssetBundle(AssetBundle assetBundle, string name, System.Type type)
    {
        _assetLoaded = true;
        Object obj = assetBundle.Load(name, type);

        if (obj != null && !_resources.ContainsKey(obj.name))
        {
            _resources.Add(obj.name, obj);
        }
        _assetLoaded = true;
    }

    #region Local Functions

    private IEnumerator Load(Priority priority)
    {
        foreach (AssetInfo assetInfo in _currentProfile.GetAssets(priority))
        {
            // Skipping cached names keeps the helper's dictionary Add from meeting a duplicate
            // key.
            if (!_resources.ContainsKey(assetInfo.Name))
            {
                Load(assetInfo);
            }

            // Immediate and High tiers load within one frame; Medium and Low yield after every
            // asset to spread the work.
            if (priority != Priority.Immediate && priority != Priority.High)
            {
                yield return null;
            }
        }

        yield return null;
    }

    private void Load(AssetInfo assetInfo)
    {
        Object obj;
        if (assetInfo.Path != null)
        {
            obj = Resources.Load(assetInfo.Path);
        }
        else
        {
            obj = Resources.Load(assetInfo.Name);
        }

        if (obj != null)
        {
            // Failed loads are logged and left out of the cache, so a later Load tries them again.
            _resources.Add(assetInfo.Name, obj);
        }
        else
        {
            Debug.LogError("Could not find Asset: " + assetInfo.Name);
        }
    }
    #endregion

    #region Public Functions
    public GameObject LoadAndInstantiate(string path)
    {
        return Instantiate(Resources.Load(path)) as GameObject;
    }

    public void Unload(string name)
    {
        // Only forgets the cached reference; UnloadAll is what asks Unity to free unused assets.
        if (_resources.ContainsKey(name))
        {
            _resources.Remove(name);
        }
    }

    public void UnloadAll()
    {
        _resources.Clear();
        _currentProfile = null;
        // Called after the dictionary is cleared, so these cached references no longer hold the
        // assets.
        Resources.UnloadUnusedAssets();

    }

    /// <summary>
    /// Load and return one instance of the resource
    /// </summary>
    public Object LoadSingleResource(AssetInfo assetInfo)
    {
        Object returnObj = null;

        // A cached object is returned without touching Resources, so Path is ignored for names
        // already loaded.
        if (_resources.ContainsKey(assetInfo.Name))
            return _resources[assetInfo.Name];

        if (assetInfo.Path != null)
        {
            returnObj = Resources.Load(assetInfo.Path);
        }
        else
        {
            returnObj = Resources.Load(assetInfo.Name);
        }

        if (returnObj != null)
        {
            _resources.Add(assetInfo.Name, returnObj);
        }
        else
        {
            Debug.LogError("Could not find Asset: " + assetInfo.Name);
        }

        return returnObj;
    }
    #endregion

    //-------------------
    //Local functions
    //-------------------
    private void DestroyAndLoad(Profile profile)
    {
        foreach (AssetInfo assetInfo in _currentProfile.GetAssets(Priority.Immediate))
        {

            _resources.Remove(assetInfo.Name);
        }

        foreach (AssetInfo assetInfo in _currentProfile.GetAssets(Priority.High))
        {
            _resources.Remove(assetInfo.Name);
        }

        foreach (AssetInfo assetInfo in _currentProfile.GetAssets(Priority.Medium))
        {
            _resources.Remove(assetInfo.Name);
        }

        foreach (AssetInfo assetInfo in _currentProfile.GetAssets(Priority.Low))
        {
            _resources.Remove(assetInfo.Name);
        }
    }
}
