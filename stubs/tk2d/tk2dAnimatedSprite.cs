// Stand-in for 2D Toolkit's tk2dAnimatedSprite: a sprite playing clips of an animation library, advanced by the frame loop.
using UnityEngine;

/// <summary>
/// A sprite that plays the clips of its library (anim): it keeps the clip, the frame and the play state,
/// advances with Time.deltaTime each Update, and calls animationCompleteDelegate when a clip that plays
/// once has run its length.
/// </summary>
public class tk2dAnimatedSprite : tk2dSprite
{
    public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);

    /// <summary>The animation library.</summary>
    public tk2dSpriteAnimation anim;

    /// <summary>The clip Play() plays.</summary>
    public int clipId = 0;

    /// <summary>Called when a clip that plays once has run its length.</summary>
    public AnimationCompleteDelegate animationCompleteDelegate;

    private tk2dSpriteAnimationClip _currentClip;
    private float _clipTime;
    private int _frame;
    private bool _playing;

    /// <summary>A paused sprite keeps its clip and frame and does not advance.</summary>
    public bool paused { get; set; }

    /// <summary>The clip last played, or null.</summary>
    public tk2dSpriteAnimationClip CurrentClip
    {
        get { return _currentClip; }
    }

    /// <summary>True while a clip plays (paused or not).</summary>
    public bool isPlaying()
    {
        return _playing;
    }

    public int GetClipIdByName(string name)
    {
        return anim != null ? anim.GetClipIdByName(name) : -1;
    }

    /// <summary>Plays clipId from its first frame.</summary>
    public void Play()
    {
        Play(clipId, 0);
    }

    public void Play(string name)
    {
        Play(GetClipIdByName(name), 0);
    }

    public void Play(int id)
    {
        Play(id, 0);
    }

    public void PlayFromFrame(int frame)
    {
        Play(clipId, frame);
    }

    public void PlayFromFrame(string name, int frame)
    {
        Play(GetClipIdByName(name), frame);
    }

    private void Play(int id, int frame)
    {
        clipId = id;
        if (anim == null || id < 0 || id >= anim.clips.Length)
        {
            _currentClip = null;
            _playing = false;
            return;
        }
        _currentClip = anim.clips[id];
        if (_currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Single || _currentClip.frames.Length == 0)
        {
            _playing = false;
            ShowFrame(0);
            return;
        }
        _playing = true;
        SetFrame(frame);
    }

    /// <summary>Stops playing, on the frame shown.</summary>
    public void Stop()
    {
        _playing = false;
    }

    public void Pause()
    {
        paused = true;
    }

    public void Resume()
    {
        paused = false;
    }

    /// <summary>Shows that frame of the current clip and goes on from it.</summary>
    public void SetFrame(int frame)
    {
        if (_currentClip == null || _currentClip.frames.Length == 0)
            return;
        frame %= _currentClip.frames.Length;
        _clipTime = frame;
        ShowFrame(frame);
    }

    private void ShowFrame(int frame)
    {
        _frame = frame;
        if (_currentClip != null && frame < _currentClip.frames.Length && _currentClip.frames[frame] != null)
            spriteId = _currentClip.frames[frame].spriteId;
    }

    private void Update()
    {
        if (!_playing || paused || _currentClip == null)
            return;
        _clipTime += Time.deltaTime * _currentClip.fps;
        int length = _currentClip.frames.Length;
        if (_currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once)
        {
            int frame = (int)_clipTime;
            if (frame >= length)
            {
                ShowFrame(length - 1);
                _playing = false;
                if (animationCompleteDelegate != null)
                    animationCompleteDelegate(this, clipId);
                return;
            }
            if (frame != _frame)
                ShowFrame(frame);
        }
        else
        {
            int frame = (int)_clipTime % length;
            if (frame != _frame)
                ShowFrame(frame);
        }
    }
}
