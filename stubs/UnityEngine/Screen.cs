// Stand-in for the Unity engine: Screen and SystemInfo.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>The window size in pixels (the player sets it; 1024x768 by default).</summary>
    public sealed class Screen
    {
        internal static int _width = 1024;
        internal static int _height = 768;

        public static int width { get { return _width; } }

        public static int height { get { return _height; } }
    }

    public sealed class SystemInfo
    {
        /// <summary>A stable identifier of this machine (a hash of its name).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }
}
