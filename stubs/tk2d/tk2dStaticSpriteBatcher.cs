// Stand-in for 2D Toolkit's tk2dStaticSpriteBatcher and tk2dBatchedSprite: sprites merged into one mesh, rebuilt by Build().
using UnityEngine;

/// <summary>One sprite of a batch.</summary>
[System.Serializable]
public class tk2dBatchedSprite
{
    public Color color = Color.white;
}

/// <summary>A batch of sprites drawn as one mesh.</summary>
public class tk2dStaticSpriteBatcher : MonoBehaviour
{
    public tk2dBatchedSprite[] batchedSprites = new tk2dBatchedSprite[0];

    /// <summary>Rebuilds the mesh from batchedSprites (nothing is drawn here).</summary>
    public void Build()
    {
    }
}
