/*
 * Action-priority camera that tracks the vessel in x and z. When the camera aspect value exceeds
 * 0.8, it also leads in the direction of motion. Each update targets the vessel position, adds
 * clamped velocity scaled by an aspect-based margin, and eases from the previous target. Remove
 * deregisters it from CameraManager.
 */
using UnityEngine;

public class StandardVesselCamera : GameCamera
{
    private float lookAheadY;
    private float lookAheadX;

    private Vector2 prevLookAhead = Vector2.zero;
    private Vector2 prevTargetPosition = Vector2.zero;
    private Vector2 targetPosition;

    private Vector2 aspectMargin;

    private bool UseLookAhead;
    private Vector3 prevVesselPos;

	public StandardVesselCamera(Vector2 p) : base(p)
	{
	    SetWorldPos(p);

        World.CameraManager.ActivateCameraPriority(this, CAMERA_PRIORITY_ACTION);

        float m = CameraSize.CameraAspect;
        UseLookAhead = m > 0.8f;

        // The margin scales with the level camera's aspect: wider screens look further ahead
        // horizontally.
        aspectMargin.x = World.cameraFollow.camera.aspect*32.0f*m;
        aspectMargin.y = (1f/World.cameraFollow.camera.aspect)*32.0f*m;
	}

    public override void Reset()
    {
    }

    public override void Remove()
    {
        World.CameraManager.DeactivateCamera(this);
    }

    public override void UpdateCamera()
    {
        StandardVessel v = (StandardVessel)World.vessel;
        if (v == null)
        {
            return;
        }

        Vector2 t = new Vector2(v.transform.position.x, v.transform.position.z);

        // Vector2.zero marks "not yet set", so a target exactly at the origin is treated the same
        // way again.
        if (prevTargetPosition == Vector2.zero)
        {
            prevTargetPosition = t;
        }

        if (UseLookAhead)
        {
            Vector3 velocity = World.vessel.rigidbody.velocity;
            // After the first frame, velocity comes from the position change per second rather
            // than from the rigidbody.
            if (prevVesselPos != Vector3.zero)
            {
                velocity = (World.vessel.transform.position - prevVesselPos)/Time.deltaTime;
            }
            prevVesselPos = World.vessel.transform.position;

            Vector2 lookahead = new Vector2(Mathf.Clamp(velocity.x, -550, 550), Mathf.Clamp(velocity.z, -550, 550));
            // Example: x velocity capped at 550 with margin 48 gives 550×48×0.015 = 396 units of
            // lead.
            t += Vector2.Scale(lookahead, aspectMargin*0.015f);
            // At dt 0.016 the target moves about 6.4% of the way toward the new point each frame.
            t = Vector2.Lerp(prevTargetPosition, t, Time.deltaTime*4);
        }

        // Without look-ahead the camera snaps straight to the vessel.
        prevTargetPosition = t;

        SetWorldPos(t);
    }
}
