// Stand-in for the Unity player: the program that loads the first scene and runs frames until the game quits or a frame count runs out.
using System;

/// <summary>
/// Starts the game as the Unity player does: loads the first scene, then runs the frame loop. The log goes to
/// standard output. The game never quits by itself, so without a frame count it runs until stopped.
/// </summary>
public static class Program
{
    /// <param name="args">The number of frames to run (optional).</param>
    public static void Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : -1;

        IntroScene.Load();
        for (int frame = 0; frames < 0 || frame < frames; frame++)
        {
            UnityEngine.StandIn.Player.RunFrame();
        }
    }
}
