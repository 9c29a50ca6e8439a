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
        System.Collections.Generic.Dictionary<string, float> _floats = new System.Collections.Generic.Dictionary<string, float>();

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public Texture mainTexture { get; set; }

        /// <summary>Sets a float property of the material's shader (kept, as nothing is drawn).</summary>
        public void SetFloat(string propertyName, float value)
        {
            _floats[propertyName] = value;
        }

        internal Material Copy()
        {
            Material copy = (Material)MemberwiseClone();
            copy._floats = new System.Collections.Generic.Dictionary<string, float>(_floats);
            return copy;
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
