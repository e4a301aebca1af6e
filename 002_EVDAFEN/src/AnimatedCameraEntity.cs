using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Camera driven by a one-shot curve animation; it takes the cinematic priority slot when activated
/// and releases it when the animation ends.
/// </summary>
public class AnimatedCameraEntity : AnimatedEntity, ICamera
{
    private bool isDone = false;
    private bool isActive = false;

    public AnimatedCameraEntity()
    {

    }

    /// <summary>
    /// A true result from the base aborts setup and is passed straight back, so the camera stays
    /// inactive in that case.
    /// </summary>
    public override bool PostInit()
    {
        if (base.PostInit())
        {
            return true;
        }

        isActive = true;

        animationOneShot = true;

        // Looping is forced off so OnAnimationDone fires and the camera hands control back.
        if (curveAnimation != null)
        {
            curveAnimation.shouldLoop = false;
            rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            this.transform.position = this.transform.position;
        }
        else
        {
            Debug.LogWarning("AnimatedCameraEntity started without a curveAnimation.");
        }

        return false;
    }

    #region ICamera Implementation

    public ICamera _parent { get; set; }

    // This only affects the camera, so changing it to watch instead of position
    public void SetWorldPos(Vector2 p)
    {
        transform.localPosition = new Vector3(p.x, transform.localPosition.y, p.y);
    }

    // This only affects the camera, so changing it to watch instead of position
    public Vector2 WorldPos()
    {
        return new Vector2(transform.localPosition.x, transform.localPosition.z);
    }

    #endregion ICamera Implementation

    public override void OnActivateEvent()
    {
        base.OnActivateEvent();

        World.CameraManager.ActivateCameraPriority(this , GameCamera.CAMERA_PRIORITY_CINEMATIC);
    }

    /// <summary>
    /// Runs only while active, so a pooled or removed camera never raises the done flag or
    /// deactivates again.
    /// </summary>
    public override void OnAnimationDone()
    {
        if (!isActive)
        {
           return; 
        }

        base.OnAnimationDone();
        World.TriggerFlag(GetParameterInt("animationDoneTriggerFlag"));
        World.CameraManager.DeactivateCamera(this);

        isDone = true;
    }

    public bool IsAnimationDone()
    {
        return isDone;
    }

    /// <summary>
    /// Guarded by isActive so a second call cannot pool the same object twice.
    /// </summary>
    public void Remove()
    {
        if (!isActive)
        {
            return;
        }

        isActive = false;
        curveAnimation = null;
        ObjectPool.instance.PoolObject(this);
    }

    public override void Reset()
    {
    }

    /// <summary>
    /// Left empty so the entity moves only when the camera manager calls UpdateCamera, once per
    /// frame.
    /// </summary>
    public override void Update()
    {

    }

    #region ICamera Implementation

    // Update this camera 1 step, but don't cascade to parent/child cameras
    public void UpdateCamera()
    {
        base.Update();
    }

    // This only affects the camera, so overriding here to avoid cascading position changes
    public void UpdateCascading()
    {

    }

    #endregion ICamera Implementation

}
