/*
 * Positions a background layer each LateUpdate from the camera window, so it moves at a fraction
 * of the foreground's speed set by scrollValue. A scrollValue of 1 marks the layer as
 * non-scrolling and skips positioning entirely. Layers register with World in Start, and alpha is
 * applied to the shared material of a CombineChildren child, which is found on first use.
 */
using UnityEngine;
using EVDAFEN;

public class ParallaxLayer : MonoBehaviour {
	public int layerIndex = 0;

	float _height;
	
	public bool Enabled
	{
		set
		{
			SetAlpha(value ? 1 : 0f);
		}
	}
	
	CameraFollow cameraFollow = null;
	
	public int MapWidth = 0;
	public int MapHeight = 0;
	
	public int layerWidth;
	
	
	Material sharedMaterial;
	
	public float scrollValue = 1;

    bool blend = false;
	
	Vector3 pos = new Vector3();

	static float VirtualScreenHeight = 480f;
	static float VirtualScreenHeightHalf = VirtualScreenHeight/2f;
	
	float winZ;

	float z = 0;
	Transform _transform;

	private float _distortion;

	public bool isNoScrollLayer;

    void Start()
    {
		if (scrollValue == 1)
			isNoScrollLayer = true;				
		
        _transform = transform;
        World.AddLayer(this);

        if (isNoScrollLayer)
            return;

		// With World.mapHeight 10 this is -10 × 64 - 480 = -1120.
		_height = -World.mapHeight*64-480;
		
		cameraFollow = World.cameraFollow;
		pos = _transform.position;
    }

    void OnDisable()
    {
        cameraFollow = null;
    }

	public bool Render = true;
	
	// Scrolled layers must translate every window movement to visually sync them with the foreground
	void LateUpdate()
	{
		if (isNoScrollLayer || Time.timeScale == 0) 
			return;




		// Reads the MapHeight field, not World.mapHeight; with MapHeight 0 and scrollValue 0.5
		// this is 64000 × 0.5 = 32000.
		float crazy = (1000-MapHeight)*64;
		
		crazy = (1f-scrollValue)*crazy;
		
		if(cameraFollow == null)
		{
			cameraFollow = World.cameraFollow;

			if(cameraFollow == null)
			{
				return;
			}
			
		}
		
		winZ = cameraFollow.windowPosZ;
		
		z = (_height-winZ) * scrollValue/1f;
		// z moves from _height at scrollValue 0 to winZ at scrollValue 1; at 0.5 it is their
		// midpoint, so the layer's z changes by half of each window move.
		z = _height - z;
		
		pos.z = winZ - z - VirtualScreenHeightHalf - (0.5f-scrollValue)*VirtualScreenHeight - crazy;
		
		pos.x = ((cameraFollow.windowPosX*(1f-scrollValue)) - layerWidth*32);
				
		_transform.position = pos;
	}
	
	float currentAlpha = 1f;

    public float Distortion
    {
        get
        {
            return _distortion;
        }
        set
        {
            _distortion = value;
        }
    }

    public void SetAlpha(float value)
    {
        // currentAlpha starts at 1, so a first SetAlpha(1) leaves the material untouched.
        if (currentAlpha == value)
            return;

        currentAlpha = value;

        if (sharedMaterial == null)
        {
            CombineChildren combiner = GetComponentInChildren<CombineChildren>();

            if (combiner != null && combiner.renderer != null)
            {
                sharedMaterial = combiner.renderer.sharedMaterial;
            }
        }

        if (sharedMaterial != null)
        {
            sharedMaterial.color = new Color(1, 1, 1, currentAlpha);
        }
    }

    public void SetBlend(bool pBlend)
    {
        if (blend == pBlend)
            return;
    }
}
