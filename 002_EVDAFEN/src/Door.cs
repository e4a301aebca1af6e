/*
 * Opens a door when the world trigger named by its flag reaches the threshold. It plays the open
 * animation and turns off its collider shortly after. Start subscribes to the trigger's Changed
 * event and OnDestroy unsubscribes. A flag of zero opens the door at once.
 */
using UnityEngine;

public class Door : Entity
{
    private int flag;
    private int threshold;

    public AudioClip Sfx;

    private bool _isOpen;
    private tk2dAnimatedSprite _sprite;

    void Start()
    {
        flag = GetParameterInt("flag");
        threshold = GetParameterInt("threshold");
        World.GetTrigger(flag).Changed += HandleWorldSignalFlagChanged;

        _sprite = GetComponentInChildren<tk2dAnimatedSprite>();

        if (flag == 0)
            Open();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        World.GetTrigger(flag).Changed -= HandleWorldSignalFlagChanged;
    }

    /// <summary>
    /// This is shared by all doors, so successive door sounds cycle through "door0" to "door4" and
    /// then start again.
    /// </summary>
    private static int audioIndex = 0;
    private void HandleWorldSignalFlagChanged(int newValue)
    {
        // Once the door is open, later trigger changes are ignored.
        if (_isOpen)
            return;

        if (newValue >= threshold)
            Open();
    }

    private void Open()
    {
        _isOpen = true;
        _sprite.Play("DoorOpen");
        _sprite.animationEventDelegate = OnAnimationEvent;
        // The collider stays solid for 0.667 seconds after opening begins.
        Invoke("DisableCollider", 0.667f);
    }

    private void DisableCollider()
    {
        collider.enabled = false;
    }

    public void OnAnimationEvent(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum)
    {
        switch (clip.frames[frameNum].eventInfo)
        {
            case "collider":
                break;
            case "sound":
                EVDAFEN.Audio.Play("door" + audioIndex, Sfx, transform.position);
                audioIndex = (audioIndex + 1) % 5;
                break;
            default:
                break;
        }
    }
}
