/// <summary>
/// Holds one asset's lookup name, optional load path and priority; the resource manager loads from
/// Path when it is non-null, else from Name, and caches under Name.
/// </summary>
public class AssetInfo
{
    private string _name;
    private string _path;
    private Priority _priority;

    public AssetInfo(string name, string path, Priority priority)
    {
        Name = name;
        Path = path;
        Priority = priority;
    }

    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

    public string Path
    {
        get { return _path; }
        set { _path = value; }
    }

    public Priority Priority
    {
        get { return _priority; }
        set { _priority = value; }
    }
}
