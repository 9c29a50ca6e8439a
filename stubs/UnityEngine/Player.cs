// Stand-in for the Unity engine: the player's part (not a Unity API). With no scenes, the start program and the tests drive the engine through it.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// What the Unity player does around the scripts: runs frames, starts afresh, hands the engine the
    /// assets (prefabs) a scene or the Resources folder would hold, and feeds the input.
    /// </summary>
    public static class Player
    {
        /// <summary>Runs one frame of the game loop.</summary>
        public static void RunFrame()
        {
            Scene.RunFrame();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Scene.RunFrame();
        }

        /// <summary>Starts afresh: empty scene, time 0, no input, no registered assets, seeded Random.</summary>
        public static void Reset()
        {
            Scene.Reset();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            GUI.Reset();
            Resources.Registered.Clear();
            Random.Reseed(0);
            Screen._width = 1024;
            Screen._height = 768;
        }

        /// <summary>A new prefab asset: a GameObject outside the scene, so its scripts do not run until it is instantiated.</summary>
        public static GameObject CreatePrefab(string name)
        {
            return new GameObject(name, true);
        }

        /// <summary>Hands Resources.Load an asset for a path (a GameObject becomes a prefab asset, out of the scene).</summary>
        public static void Register(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if ((object)go != null) go._isAsset = true;
            Resources.Registered[path] = asset;
        }

        /// <summary>The mouse position (pixels) and whether the left button is held, from the next frame on.</summary>
        public static void SetMouse(Vector3 position, bool leftButtonHeld)
        {
            Input._mousePosition = position;
            Input._buttons[0] = leftButtonHeld;
        }

        /// <summary>
        /// Whether a key is held, from the next frame on: its press shows in Input.GetKeyDown, its release
        /// reaches OnGUI as a KeyUp event.
        /// </summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held) Input._keys.Add(key);
            else Input._keys.Remove(key);
        }

        /// <summary>Text typed on the keyboard: in the next frame it reaches the focused text field, a KeyDown event a character.</summary>
        public static void TypeText(string text)
        {
            Input._typed += text;
        }

        /// <summary>The fingers on the screen, until set again.</summary>
        public static void SetTouches(params (Vector2 position, Vector2 deltaPosition, TouchPhase phase)[] touches)
        {
            Touch[] set = new Touch[touches.Length];
            for (int i = 0; i < touches.Length; i++)
            {
                set[i].m_Position = touches[i].position;
                set[i].m_PositionDelta = touches[i].deltaPosition;
                set[i].m_Phase = touches[i].phase;
            }
            Input._touches = set;
        }

        public static void SetScreenSize(int width, int height)
        {
            Screen._width = width;
            Screen._height = height;
        }

        /// <summary>Exceptions thrown by scripts since the last Reset (Unity logs them and goes on).</summary>
        public static IReadOnlyList<Exception> Exceptions { get { return Scene.Exceptions; } }
    }
}
