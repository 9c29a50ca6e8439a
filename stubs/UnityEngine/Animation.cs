// Stand-in for the Unity engine: Animation, AnimationState and AnimationClip (played by time and state; nothing moves).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A legacy animation clip: a name and a length in seconds (0 unless set).</summary>
    public sealed class AnimationClip : Object
    {
        internal float _length;

        public float length { get { return _length; } }
    }

    /// <summary>The playback of one clip: time, speed and whether it plays.</summary>
    public sealed class AnimationState
    {
        internal bool _playing;

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
        }

        public AnimationClip clip { get; private set; }

        public string name { get; private set; }

        public float time { get; set; }

        public float speed { get; set; } = 1f;

        public float length { get { return clip.length; } }
    }

    /// <summary>
    /// Plays clips by state: a playing state's time moves by speed each frame, and the state stops
    /// when it passes either end of its clip. Enumerating it gives its states.
    /// </summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField] AnimationClip _clip;
        [SerializeField] List<AnimationClip> _clips = new List<AnimationClip>();
        [SerializeField] List<string> _clipNames = new List<string>();
        [NonSerialized] List<AnimationState> _states;

        /// <summary>The default clip, played by Play().</summary>
        public AnimationClip clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        List<AnimationState> States
        {
            get
            {
                if (_states == null)
                {
                    _states = new List<AnimationState>();
                    for (int i = 0; i < _clips.Count; i++) _states.Add(new AnimationState(_clips[i], _clipNames[i]));
                }
                if ((object)_clip != null && _states.Find(s => s.name == _clip.name) == null)
                {
                    _states.Add(new AnimationState(_clip, _clip.name));
                }
                return _states;
            }
        }

        /// <summary>The state of the clip with this name, or null.</summary>
        public AnimationState this[string name]
        {
            get { return States.Find(s => s.name == name); }
        }

        public bool isPlaying
        {
            get { return States.Exists(s => s._playing); }
        }

        /// <summary>Adds a clip under a name (the editor's part: a test or the player sets up the animation).</summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            _clips.Add(clip);
            _clipNames.Add(newName);
            _states = null;
        }

        public bool Play()
        {
            return (object)_clip != null && Play(_clip.name);
        }

        /// <summary>Plays the named clip from its state's current time, stopping the others.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState other in States) other._playing = false;
            state._playing = true;
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            return States.ToArray().GetEnumerator();
        }

        internal void Advance(float deltaTime)
        {
            foreach (AnimationState state in States)
            {
                if (!state._playing) continue;
                state.time += deltaTime * state.speed;
                if (state.speed >= 0f ? state.time >= state.length : state.time <= 0f)
                {
                    state._playing = false;
                    state.time = 0f;
                }
            }
        }
    }
}
