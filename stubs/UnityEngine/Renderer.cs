// Stand-in for the Unity engine: Renderer, MeshRenderer, Material and textures (plain data: nothing is drawn).
namespace UnityEngine
{
    /// <summary>Draws its object: here it only keeps whether it is enabled and its material.</summary>
    public class Renderer : Component
    {
        [SerializeField] bool _enabled = true;
        [SerializeField] Material _material;
        [System.NonSerialized] bool _ownMaterial;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>This renderer's own material: a copy of the shared one is made on first use, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!_ownMaterial)
                {
                    _material = (object)_material == null ? new Material() : _material.Copy();
                    _ownMaterial = true;
                }
                return _material;
            }
            set
            {
                _material = value;
                _ownMaterial = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>Colour and texture a renderer draws with.</summary>
    public class Material : Object
    {
        Color _color = Color.white;

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public Texture mainTexture { get; set; }

        internal Material Copy()
        {
            return (Material)MemberwiseClone();
        }
    }

    public class Texture : Object
    {
    }

    /// <summary>An image (a placeholder: WWW.texture gives one; no pixels are kept).</summary>
    public class Texture2D : Texture
    {
        internal Texture2D() { }
    }
}
