// Stand-in for 2D Toolkit's tk2dSpriteCollectionData and tk2dSpriteDefinition: a sprite collection's sprites, by id and name.
using UnityEngine;

/// <summary>One sprite of a collection; its index in spriteDefinitions is its sprite id.</summary>
[System.Serializable]
public class tk2dSpriteDefinition
{
    public string name;
}

/// <summary>
/// A built sprite collection (an asset the sprites point at): the list of its sprites.
/// </summary>
public class tk2dSpriteCollectionData : MonoBehaviour
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

    /// <summary>The id of the sprite of that name, or 0 if the collection has none.</summary>
    public int GetSpriteIdByName(string name)
    {
        for (int i = 0; i < spriteDefinitions.Length; i++)
        {
            if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
                return i;
        }
        return 0;
    }
}
