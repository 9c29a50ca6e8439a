/*
 * Sorts asset descriptions into four lists by priority so a loader can fetch each tier in turn.
 * Add puts an entry in the list that matches its Priority, GetAssets returns that list, and
 * Contains searches all four lists by name. The constructor creates the lists empty, and nothing
 * replaces them afterwards.
 */
using System.Collections.Generic;

public class Profile
{
    private List<AssetInfo> _immediate;
    private List<AssetInfo> _high;
    private List<AssetInfo> _medium;
    private List<AssetInfo> _low;

    public Profile()
    {
        _immediate = new List<AssetInfo>();
        _high = new List<AssetInfo>();
        _medium = new List<AssetInfo>();
        _low = new List<AssetInfo>();
    }

    /// <summary>
    /// Returns the live list rather than a copy, so a caller's changes alter the profile; any value
    /// outside the four known priorities yields null.
    /// </summary>
    public List<AssetInfo> GetAssets(Priority priority)
    {
        switch (priority)
        {
            case Priority.Immediate:
                return _immediate;
            case Priority.High:
                return _high;
            case Priority.Medium:
                return _medium;
            case Priority.Low:
                return _low;
            default:
                return null;
        }
    }

    public void Add(AssetInfo assetInfo)
    {
        // Contains compares by reference, so the same instance is never stored twice, but two
        // distinct entries with equal names can both be added.
        if (!_immediate.Contains(assetInfo) &&
            !_high.Contains(assetInfo) &&
            !_medium.Contains(assetInfo) &&
            !_low.Contains(assetInfo))
        {
            // An entry whose Priority matches no case is silently dropped.
            switch (assetInfo.Priority)
            {
                case Priority.Immediate:
                    _immediate.Add(assetInfo);
                    break;
                case Priority.High:
                    _high.Add(assetInfo);
                    break;
                case Priority.Medium:
                    _medium.Add(assetInfo);
                    break;
                case Priority.Low:
                    _low.Add(assetInfo);
                    break;
            }
        }
    }

    public bool Contains(string name)
    {
        foreach (AssetInfo ai in _immediate)
        {
            if (ai.Name == name)
            {
                return true;
            }
        }

        foreach (AssetInfo ai in _high)
        {
            if (ai.Name == name)
            {
                return true;
            }
        }

        foreach (AssetInfo ai in _medium)
        {
            if (ai.Name == name)
            {
                return true;
            }
        }

        foreach (AssetInfo ai in _low)
        {
            if (ai.Name == name)
            {
                return true;
            }
        }

        return false;
    }
}
