// Stand-in for 2D Toolkit's sprite animation (tk2dSpriteAnimator, tk2dSpriteAnimation, its clips and frames): clips run on the frame loop and report completion.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationFrame
{
    public tk2dSpriteCollectionData spriteCollection;
    public int spriteId;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
    public enum WrapMode
    {
        Loop,
        LoopSection,
        Once,
        PingPong,
        RandomFrame,
        RandomLoop,
        Single,
    }

    public string name = "Default";
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
    public float fps = 30f;
    public WrapMode wrapMode = WrapMode.Loop;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    [SerializeField]
    private tk2dSpriteAnimation library;

    [SerializeField]
    private int defaultClipId;

    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

    private tk2dSpriteAnimationClip _clip;
    private float _clipTime;
    private bool _playing;

    /// <summary>
    /// Plays the default clip from its first frame. With no clip (a blank library) it completes on the next frame.
    /// </summary>
    public void Play()
    {
        _clip = library != null && defaultClipId >= 0 && defaultClipId < library.clips.Length ? library.clips[defaultClipId] : null;
        _clipTime = 0f;
        _playing = true;
        SetFrame(0);
    }

    public void Stop()
    {
        _playing = false;
    }

    private void Update()
    {
        if (!_playing)
        {
            return;
        }

        _clipTime += Time.deltaTime;
        int frameCount = _clip != null ? _clip.frames.Length : 0;
        float fps = _clip != null && _clip.fps > 0f ? _clip.fps : 1f;
        // LoopSection, PingPong, RandomFrame and RandomLoop are not told apart from Loop here, so
        // each cycles through the frames in order from frame 0, whereas 2D Toolkit loops from a
        // section start, plays back and forth, or picks frames at random.
        bool ends = _clip == null || _clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once ||
                    _clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Single || frameCount == 0;
        int frame = (int)(_clipTime * fps);
        if (ends && (frame >= frameCount || _clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Single))
        {
            _playing = false;
            SetFrame(frameCount - 1);
            if (AnimationCompleted != null)
            {
                AnimationCompleted(this, _clip);
            }

            return;
        }

        SetFrame(frameCount > 0 ? frame % frameCount : 0);
    }

    private void SetFrame(int index)
    {
        if (_clip == null || index < 0 || index >= _clip.frames.Length || _clip.frames[index] == null)
        {
            return;
        }

        tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
        if (sprite != null)
        {
            sprite.SetSprite(_clip.frames[index].spriteCollection, _clip.frames[index].spriteId);
        }
    }
}
