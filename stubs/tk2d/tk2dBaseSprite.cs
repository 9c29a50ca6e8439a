// Stand-in for 2D Toolkit's tk2dBaseSprite: a sprite renderer's state (collection, sprite id, colour); it draws nothing.
using UnityEngine;

/// <summary>
/// A sprite drawn from a sprite collection: which sprite (spriteId) and its tint (color).
/// </summary>
public class tk2dBaseSprite : MonoBehaviour
{
    /// <summary>The collection the sprite ids index.</summary>
    public tk2dSpriteCollectionData collection;

    [SerializeField]
    private int _spriteId;

    [SerializeField]
    private Color _color = Color.white;

    [SerializeField]
    private Vector3 _scale = new Vector3(1, 1, 1);

    /// <summary>The sprite's own scale (apart from its transform's).</summary>
    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public int spriteId
    {
        get { return _spriteId; }
        set { _spriteId = value; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    /// <summary>The id of the sprite of that name in this sprite's collection (0 if it has none).</summary>
    public int GetSpriteIdByName(string name)
    {
        return collection != null ? collection.GetSpriteIdByName(name) : 0;
    }
}
