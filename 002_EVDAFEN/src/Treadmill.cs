/*
 * Builds a grid of conveyor tiles and pushes the standard vessel along the tile direction while it
 * is inside. InitParametersInEditor clones the original sprite into a rows × columns grid of
 * 64-unit tiles and sizes a box collider to cover them. Update scrolls every tile's frame in step,
 * and FixedUpdate applies a push scaled by speed and difficulty on each physics step between
 * trigger enter and exit.
 */
using UnityEngine;

public class Treadmill : Entity {
    public float rotation;
    public tk2dAnimatedSprite originalSprite;
    private float speed;
    private tk2dAnimatedSprite[] sprites;

    private Vector2 pushVector;
	
	private bool isVesselOutside = true;
	
	void Start()
	{
		speed = GetParameterFloat("speed");
        sprites = GetComponentsInChildren<tk2dAnimatedSprite>();
        pushVector = EVDAFEN.Math.AngleToVector(rotation);
	}

    public override void InitParametersInEditor()
    {
        base.InitParametersInEditor();
        tk2dAnimatedSprite[] children = GetComponentsInChildren<tk2dAnimatedSprite>();
        foreach (tk2dAnimatedSprite s in children)
        {
			// Clones from a previous build are destroyed first, so rebuilding does not stack
			// grids.
			if(s != originalSprite)
			{
              	DestroyImmediate(s.gameObject);
			}
        }
        (collider as BoxCollider).size = new Vector3(GetParameterInt("columns") * 64, GetParameterInt("rows") * 64, 256);
        (collider as BoxCollider).center = new Vector3((GetParameterInt("columns") - 1) * 32.0f, -(GetParameterInt("rows") - 1) * 32.0f, 0);
        originalSprite.gameObject.transform.rotation = Quaternion.identity;
        // The direction parameter indexes Turret's angle table, turned by π.
        rotation = Turret.directionAngle[GetParameterInt("direction")] + Mathf.PI;

        for (int y = 0; y < GetParameterInt("rows"); y++)
        {
            for (int x = 0; x < GetParameterInt("columns"); x++)
            {
                GameObject cloned;
                if (x == 0 && y == 0)
                    cloned = originalSprite.gameObject;
                else
                {
                    cloned = (Instantiate(originalSprite.gameObject) as GameObject);
                    cloned.transform.parent = transform;
                    cloned.name = "clone " + x + "x" + y;
                }
                cloned.transform.position = transform.position + new Vector3(x * 64, 0, -y * 64);
                cloned.transform.localRotation = Quaternion.identity;
                cloned.transform.Rotate(new Vector3(0, 0, rotation * Mathf.Rad2Deg));
            }
        }
    }

    public override void InitParametersInRuntime()
    {
        InitParametersInEditor();
    }

    void Update()
    {
        // The frame index wraps at 64 and advances 55 × speed × difficulty frames per second.
        int spriteIndex = ((int)(Time.time * 22f * this.speed * 2.5f * World.Difficulty)) % 64;
        foreach (tk2dAnimatedSprite sprite in sprites)
        {
            sprite.spriteId = spriteIndex;
        }
    }

    void FixedUpdate()
    {
		// The push repeats on every physics step while the vessel is inside.
		if(isVesselOutside)
			return;
        (World.vessel as StandardVessel).ActivateTreadmill(PushVector());
    }

	void OnTriggerEnter(Collider collider)
	{
		if(collider.CompareTag("Player"))
			isVesselOutside = false;
	}

	void OnTriggerExit(Collider collider)
	{
		if(collider.CompareTag("Player"))
			isVesselOutside = true;
	}	

	private Vector2 PushVector()
	{
		return this.pushVector * (this.speed * World.Difficulty); 
	}
}
