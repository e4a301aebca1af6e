/*
 * Action-priority camera that ignores the vessel and scrolls its y (world z) forward at Speed×30
 * units per second, which is 120 by default. Remove deregisters it.
 */
using UnityEngine;

public class StarfighterCamera : GameCamera
{
	public float Speed = 4.0f;

	public StarfighterCamera(Vector2 p) : base(p)
	{
        World.CameraManager.ActivateCameraPriority(this, CAMERA_PRIORITY_ACTION);
	}

    public override void UpdateCamera()
	{
        localPos.y += Speed*Time.deltaTime*30;
	}

    public override void Remove()
    {
        World.CameraManager.DeactivateCamera(this);
    }
}
