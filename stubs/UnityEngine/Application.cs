// Stand-in for the Unity engine: Application, level loading and AsyncOperation.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    /// <summary>
    /// The player: this one runs on a desktop. Levels load at the end of the frame; scenes are not
    /// part of the scripts, so a level loads empty.
    /// </summary>
    public sealed class Application
    {
        /// <summary>Setting that moves persistentDataPath.</summary>
        internal const string PersistentDataPathVariable = "UNITY_PERSISTENT_DATA_PATH";

        static string _loadedLevelName = string.Empty;

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static bool isEditor { get { return false; } }

        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        /// <summary>The name of the last level loaded.</summary>
        public static string loadedLevelName
        {
            get { return _loadedLevelName; }
            internal set { _loadedLevelName = value; }
        }

        internal static void Reset()
        {
            _loadedLevelName = string.Empty;
            backgroundLoadingPriority = ThreadPriority.BelowNormal;
        }

        /// <summary>A writable folder kept between runs (the setting UNITY_PERSISTENT_DATA_PATH moves it).</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(PersistentDataPathVariable);
                if (string.IsNullOrEmpty(path))
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    path = Path.Combine(string.IsNullOrEmpty(home) ? Path.GetTempPath() : home, "unity3d", "Game");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>At the end of the frame: destroys every object not kept by DontDestroyOnLoad.</summary>
        public static void LoadLevel(string name)
        {
            Scene.PendingLevel = name;
            Scene.PendingLevelOperation = null;
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            AsyncOperation operation = new AsyncOperation();
            Scene.PendingLevel = levelName;
            Scene.PendingLevelOperation = operation;
            return operation;
        }

        /// <summary>Adds a level's objects to the scene: a level has none here, so it is done at once.</summary>
        public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
        {
            AsyncOperation operation = new AsyncOperation();
            operation._isDone = true;
            return operation;
        }

        /// <summary>Would open a browser: the player only logs the address.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }
    }

    /// <summary>A load running over frames; a coroutine that yields it waits until isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool _isDone;

        public bool isDone { get { return _isDone; } }

        public float progress { get { return _isDone ? 1f : 0f; } }
    }
}
