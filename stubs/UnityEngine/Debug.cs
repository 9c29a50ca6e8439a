// Stand-in for the Unity engine: Debug, writing the log to standard output.
using System;

namespace UnityEngine
{
    /// <summary>The player log: each message goes to standard output.</summary>
    public sealed class Debug
    {
        /// <summary>False: this is a release player, not the editor or a development build.</summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        /// <summary>An exception thrown by a script: logged, and the frame goes on, as in Unity.</summary>
        internal static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
            Scene.Exceptions.Add(exception);
        }

        /// <summary>Draws a line in the editor's scene view: nothing to draw here.</summary>
        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }
    }
}
