/*
 * Moves the object it sits on in x and z each LateUpdate, leaving y unchanged. It first advances
 * CameraManager, then copies its cameraPosition, or follows the vessel directly when
 * UseCameraManager is false. windowPosX and windowPosZ mirror the applied position. It also
 * switches a darkness effect's light camera and renderer on or off.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public bool UseCameraManager = true;

    public float windowPosZ;
    public float windowPosX;
    public Camera LightCamera;
    public Renderer RenderedLight;

    private float scrollLine;
    private Transform _transform;

    void Awake()
    {
        // Darkness starts off in Awake, before Start runs.
        EnableDarkness(false);
    }

    void Start()
    {
        _transform = transform;
        // Until the first LateUpdate overwrites it, windowPosZ sits 240 below the starting z.
        scrollLine = 240f;

        windowPosZ = (
            _transform.position.z 
            - scrollLine
        );
    }

    public void EnableDarkness(bool on)
    {
        LightCamera.gameObject.SetActive(on);
        RenderedLight.enabled = on;
        // The render queue is written to the shared material, so it applies to every renderer
        // using that material.
        RenderedLight.renderer.sharedMaterial.renderQueue = 4000;
    }
	
    // This needs to run after the touch manager has done its work.
    void LateUpdate()
    {
        // While paused (timeScale 0) the camera manager is not advanced at all.
        if (Time.timeScale == 0 || World.CameraManager == null)
        {
            return;
        }
        World.CameraManager.UpdateCamera();

        Vector3 pos = _transform.position;
        if (World.vessel != null && !UseCameraManager)
        {
            pos.x = World.vessel.transform.position.x;
            pos.z = World.vessel.transform.position.z;
        }
        else
        {
            pos.x = World.CameraManager.cameraPosition.x;
            // The manager's 2D y component maps to world z.
            pos.z = World.CameraManager.cameraPosition.y;
        }

        windowPosX = pos.x;
        windowPosZ = pos.z;

        _transform.position = pos;
    }
}
