// Stand-in for 2D Toolkit's tk2dSpriteAnimation, tk2dSpriteAnimationClip and tk2dSpriteAnimationFrame: a library of sprite animation clips.
using UnityEngine;

/// <summary>One frame of a clip: the sprite it shows.</summary>
[System.Serializable]
public class tk2dSpriteAnimationFrame
{
    public int spriteId;
}

/// <summary>A named animation: its frames, played at fps, wrapped as wrapMode says.</summary>
[System.Serializable]
public class tk2dSpriteAnimationClip
{
    public enum WrapMode
    {
        /// <summary>Plays the frames over and over.</summary>
        Loop,
        /// <summary>Plays the frames once, stops on the last and reports completion.</summary>
        Once,
        /// <summary>Shows the first frame only, without playing.</summary>
        Single
    }

    public string name;
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
    public float fps = 30.0f;
    public WrapMode wrapMode = WrapMode.Loop;
}

/// <summary>An animation library (an asset): its clips, whose index is the clip id.</summary>
public class tk2dSpriteAnimation : MonoBehaviour
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

    /// <summary>The id of the clip of that name, or -1.</summary>
    public int GetClipIdByName(string name)
    {
        for (int i = 0; i < clips.Length; i++)
        {
            if (clips[i] != null && clips[i].name == name)
                return i;
        }
        return -1;
    }
}
