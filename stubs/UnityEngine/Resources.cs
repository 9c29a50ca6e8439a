// Stand-in for the Unity engine: Resources, TextAsset and AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets by path under the Resources folder. Text files under 002_AlroVo/Resources load as
    /// TextAssets; prefabs and other engine assets are not part of the scripts, so they load as null
    /// unless the player (or a test) has registered an object for the path.
    /// </summary>
    public sealed class Resources
    {
        /// <summary>Setting naming the Resources folder; else it is found by walking up from the current and base directories.</summary>
        internal const string ResourcesPathVariable = "UNITY_RESOURCES_PATH";

        static readonly string[] TextExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        internal static readonly Dictionary<string, Object> Registered = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object registered;
            if (Registered.TryGetValue(path, out registered) && systemTypeInstance.IsInstanceOfType(registered))
            {
                return registered;
            }
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            string folder = Folder();
            if (folder == null) return null;
            foreach (string extension in TextExtensions)
            {
                string file = Path.Combine(folder, path + extension);
                if (File.Exists(file))
                {
                    TextAsset asset = new TextAsset(File.ReadAllBytes(file));
                    asset.name = Path.GetFileName(path);
                    return asset;
                }
            }
            return null;
        }

        /// <summary>Frees unused assets: nothing is held, so the operation is done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation._isDone = true;
            return operation;
        }

        static string Folder()
        {
            string setting = Environment.GetEnvironmentVariable(ResourcesPathVariable);
            if (!string.IsNullOrEmpty(setting)) return setting;
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string candidate = Path.Combine(dir.FullName, "002_AlroVo", "Resources");
                    if (Directory.Exists(candidate)) return candidate;
                }
            }
            return null;
        }
    }

    /// <summary>A text file asset.</summary>
    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text { get { return System.Text.Encoding.UTF8.GetString(_bytes); } }

        public byte[] bytes { get { return _bytes; } }
    }

    /// <summary>A bundle of assets downloaded at run time; none are made here, so it holds nothing.</summary>
    public sealed class AssetBundle : Object
    {
        public Object[] LoadAll()
        {
            return new Object[0];
        }

        public Object Load(string name, Type type)
        {
            return null;
        }
    }
}
