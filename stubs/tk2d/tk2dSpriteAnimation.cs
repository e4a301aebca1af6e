// Stand-in for 2D Toolkit's animation data: a library of named clips, each a frame rate, a wrap
// mode and frames naming sprite ids in the animated sprite's collection. In Unity the library is an
// asset shared by every sprite that plays from it; here it is a plain engine object, so Instantiate
// shares it (and its clips) too.
using UnityEngine;

public class tk2dSpriteAnimationFrame
{
    public int spriteId;

    /// <summary>
    /// Reaching a frame whose eventInfo is not empty raises the sprite's animationEventDelegate.
    /// </summary>
    public string eventInfo = string.Empty;
}

public class tk2dSpriteAnimationClip
{
    public enum WrapMode
    {
        Loop,
        Once
    }

    public string name;
    public float fps = 30f;
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
    public WrapMode wrapMode = WrapMode.Loop;
}

public class tk2dSpriteAnimation : Object
{
    /// <summary>
    /// The clips; a clip id is an index into this array. Set up by whoever builds the scene.
    /// </summary>
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

    /// <summary>
    /// The id of the first clip with this name, or -1 when there is none.
    /// </summary>
    public int GetClipIdByName(string clipName)
    {
        for (int i = 0; i < clips.Length; i++)
        {
            if (clips[i] != null && clips[i].name == clipName)
            {
                return i;
            }
        }
        return -1;
    }
}
