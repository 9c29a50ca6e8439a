using UnityEngine;

/// <summary>
/// What the almanac shows for one of its icons: a tower's or enemy's name, description and the prefab of its model.
/// </summary>
public class AlmanacInfo : MonoBehaviour
{
    [SerializeField]
    private string _name;

    [SerializeField]
    private string _description;

    /// <summary>
    /// The Resources path of the model shown in the almanac's photo.
    /// </summary>
    [SerializeField]
    private string _prefabName;

    public string Name
    {
        get { return _name; }
    }

    public string Description
    {
        get { return _description; }
    }

    public string PrefabName
    {
        get { return _prefabName; }
    }
}
