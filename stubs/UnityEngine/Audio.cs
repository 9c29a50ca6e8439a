// Stand-in for the Unity engine: AudioSource, AudioClip and AudioListener (plain data: nothing is heard).
namespace UnityEngine
{
    /// <summary>A sound: a name and a length in seconds.</summary>
    public sealed class AudioClip : Object
    {
        internal float _length;

        public float length { get { return _length; } }
    }

    /// <summary>Plays clips by state only: it keeps its clip, settings and whether it is playing.</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip _clip;
        [SerializeField] bool _loop;
        [SerializeField] bool _mute;
        [SerializeField] float _volume = 1f;
        [System.NonSerialized] bool _isPlaying;

        public AudioClip clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        public bool mute
        {
            get { return _mute; }
            set { _mute = value; }
        }

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp(value, 0f, 1f); }
        }

        public bool isPlaying { get { return _isPlaying; } }

        public void Play()
        {
            _isPlaying = (object)_clip != null;
        }

        public void Pause()
        {
            _isPlaying = false;
        }

        public void Stop()
        {
            _isPlaying = false;
        }

        /// <summary>Plays a clip over whatever is playing, without changing the source's state.</summary>
        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    /// <summary>The ears of the scene: global volume and pause.</summary>
    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;

        public static bool pause { get; set; }
    }
}
