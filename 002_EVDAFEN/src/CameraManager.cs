/*
 * Chooses which camera drives the view and produces the final 2D cameraPosition, with x as world x
 * and y as world z. Cameras occupy slots indexed by priority, and the lowest non-empty index wins.
 * On each UpdateCamera, a change of winner starts a blend in CameraMixer, the winner is updated,
 * and the mixer cascades to its CameraShaker child. The shaker's world position, which is the
 * blend plus shake, is then clamped in x between limits found by raycasting for layer 8 walls
 * beside the vessel and eased over time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CameraManager : MonoBehaviour
{
    private const int MAX_CAMERA_LAYERS = 10;

    /// <summary>
    /// Index 0 is the highest priority. Each slot holds one camera, and a priority of 10 or more is
    /// outside the array.
    /// </summary>
    private ICamera[] cameraLayer;

    private CameraMixer cameraMixer;
    private CameraShaker cameraShaker;

    private List<ICamera> cameras;
    private ICamera camera;

    //Temp camera action border stuff
    private float cameraLimitLeft;
    private float cameraLimitRight;
    private float targetGameCameraLimitLeft;
    private float targetGameCameraLimitRight;

    public Vector2 cameraPosition;

    public float narrow = 0.05f;

    public void Awake()
    {
        cameras = new List<ICamera>();

        cameraLayer = new ICamera[MAX_CAMERA_LAYERS];

        for (int i = 0; i < MAX_CAMERA_LAYERS; i++)
        {
            cameraLayer[i] = null;
        }

        // Example: mapHeight 10 gives a starting y of -640.
        cameraPosition = new Vector2(0f, World.mapHeight*-64);

        cameraMixer = new CameraMixer(cameraPosition);
        cameraShaker = new CameraShaker(Vector2.zero);
        // Because the shaker is the mixer's child, its WorldPos is the mixer position plus the
        // shake offset, so reading it yields both.
        cameraMixer.AddChild(cameraShaker);
    }

    public void UpdateCamera()
    {
        for (int i = 0; i < cameras.Count; i++)
        {
            cameras[i].UpdateCamera();
        }

        ICamera newCamera = FindHighestPriorityCamera();

        // With no active camera, cameraPosition keeps its previous value.
        if (newCamera == null) return;

        if (newCamera != camera)
        {
            // On the first switch, camera is still null; the mixer then moves straight to the new
            // camera.
            cameraMixer.StartMixing(camera, newCamera);
            camera = newCamera;
        }

        if (camera != null) camera.UpdateCamera();

        cameraMixer.UpdateCascading();

        Vector2 p = cameraShaker.WorldPos();

        FindCameraLimits();
        SmoothCameraLimit(p.x);

        // Left is applied before right, so if the limits cross, the right limit wins.
        p.x = Mathf.Max(p.x, cameraLimitLeft);  // Left cap
        p.x = Mathf.Min(p.x, cameraLimitRight); // Right cap

        cameraPosition.x = p.x;
        cameraPosition.y = p.y;
    }

    public void ActivateCameraPriority(ICamera c, int priority)
    {
        // Overwrites whatever camera already held this slot.
        cameraLayer[priority] = c;
    }

    public void DeactivateCamera(ICamera c)
    {
        // Clears every slot that holds c, not just the first.
        for (int i = 0; i < MAX_CAMERA_LAYERS; i++)
        {
            if (cameraLayer[i] == c)
            {
                cameraLayer[i] = null;
            }
        }
    }

    public ICamera FindHighestPriorityCamera()
    {
        for (int i = 0; i < MAX_CAMERA_LAYERS; i++)
        {
            if (cameraLayer[i] != null)
            {
                return cameraLayer[i];
            }
        }

        return null;
    }

    private void SmoothCameraLimit(float x)
    {
        // Use the current position as camera boundary
        if (x > cameraLimitLeft)
        {
            // First pulls each limit toward the current x without passing its target, so a
            // tightening limit never jumps across the camera.
            cameraLimitLeft = Math.Min(x, targetGameCameraLimitLeft);
        }
        if (x < cameraLimitRight)
        {
            cameraLimitRight = Math.Max(x, targetGameCameraLimitRight);
        }

        // Calculate the distance to boundary
        float dl = (targetGameCameraLimitLeft - cameraLimitLeft) * Time.deltaTime;
        if (Math.Abs(dl) > 8)
        {
            dl = Mathf.Sign(dl) * 8;
        }
        cameraLimitLeft += dl;

        float dr = (targetGameCameraLimitRight - cameraLimitRight) * Time.deltaTime;
        if (Math.Abs(dr) > 8)
        {
            dr = Mathf.Sign(dr) * 8;
        }
        cameraLimitRight += dr;
    }

    private void FindCameraLimits()
    {
        if (World.vessel == null) return;

        // The ray starts 32 units ahead of the vessel in z and runs horizontally up to 960 units
        // against layer 8. A miss leaves the previous target unchanged.
        Ray r = new Ray(World.vessel.transform.position + new Vector3(0, 0, 32), Vector3.left);
        RaycastHit hit;

        float pLimitLeft = 0;
        float pLimitRight = 0;

        if (Physics.Raycast(r, out hit, 960, (1 << 8)))
        {
            pLimitLeft = hit.point.x + narrow;
            // Example: a wall hit at x=100 gives 100.05, so the target left limit is 260.05,
            // keeping the view 160 inside the wall.
            targetGameCameraLimitLeft = pLimitLeft + 160f;
        }

        r.direction = Vector3.right;
        if (Physics.Raycast(r, out hit, 960, (1 << 8)))
        {
            pLimitRight = hit.point.x - narrow;
            targetGameCameraLimitRight = pLimitRight - 160f;
        }

        // A right limit of 0 means the limits were never set, so they snap to their targets
        // instead of easing. If no right wall was found either, the range defaults to 0..2048.
        if (cameraLimitRight == 0)
        {
            if (targetGameCameraLimitRight == 0)
            {
                targetGameCameraLimitLeft = 0;
                targetGameCameraLimitRight = 2048f;
            }
            cameraLimitLeft = targetGameCameraLimitLeft;
            cameraLimitRight = targetGameCameraLimitRight;
        }
    }

    public void SetCameraPosition(Vector2 p)
    {
        cameraPosition = p;
    }
}
