// Stand-in for the Unity engine: ParticleSystem (plain data: nothing is emitted).
namespace UnityEngine
{
    /// <summary>Keeps its start colour and whether it plays.</summary>
    public sealed class ParticleSystem : Component
    {
        [SerializeField] Color _startColor = Color.white;
        [System.NonSerialized] bool _isPlaying;

        public Color startColor
        {
            get { return _startColor; }
            set { _startColor = value; }
        }

        public bool isPlaying { get { return _isPlaying; } }

        public void Play()
        {
            _isPlaying = true;
        }

        public void Stop()
        {
            _isPlaying = false;
        }
    }
}
