// Stand-in for the Unity engine: LayerMask and the project's layer names.
namespace UnityEngine
{
    /// <summary>A bit mask of layers; converts to and from int as Unity's LayerMask.</summary>
    public struct LayerMask
    {
        /// <summary>The layers of the game's project settings: Unity's built-in ones, then the game's from 8.</summary>
        static readonly string[] Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", null, null, null,
            "Tile", "Tower", "Enemy", "EnemyLeft", "EnemyRight", "Hero1", "Hero2", "Monkey", "Utility"
        };

        int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < Names.Length ? Names[layer] ?? string.Empty : string.Empty;
        }

        /// <summary>The layer number of a name, or -1 when the project has no such layer.</summary>
        public static int NameToLayer(string layerName)
        {
            return System.Array.IndexOf(Names, layerName);
        }
    }
}
