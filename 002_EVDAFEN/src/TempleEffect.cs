/*
 * Plays a camera effect once the TempleIsActive flag changes. The first update raises
 * TempleEffectInit, plays a big shockwave at the vessel and switches the camera to perspective.
 * Each update then adds a growing up force and constant gravity to velocity, integrates velocity
 * into z, sets the camera height to 391 + z and yaws the camera while falling. It raises
 * TempleEffectNotify at time 50, TempleEffectTriggerFadeIn when z drops below -70 and
 * TempleEffectDone below -391, where the camera is restored to orthographic. Dispose unsubscribes
 * from the flag.
 */
using UnityEngine;


public class TempleEffect:Task
{
	
	void SetupCamera()
	{	
		float farClipping = 1000;
		
		float fov = 79;
		
		World.cameraFollow.camera.orthographic = false;
		World.cameraFollow.camera.fieldOfView = fov;
		World.cameraFollow.camera.near = zNear;
		World.cameraFollow.camera.far = farClipping;
		World.vessel.transform.Translate(0, -0.1f, 0);
	}

	void UpdateCamera()
	{
		World.cameraFollow.transform.rotation = Quaternion.Euler(Mathf.Rad2Deg*(0.5f*Mathf.PI), -rotation.Degrees, 0);
		Vector3 oldCamPos = World.cameraFollow.transform.position;
		oldCamPos.y = heightOrigo+z;
		World.cameraFollow.transform.position = oldCamPos;
	}
	
	void RestoreCamera()
	{
		Vector3 oldCamPos = World.cameraFollow.transform.position;
		oldCamPos.y = heightOrigo;
		World.cameraFollow.transform.position = oldCamPos;
		
	    World.cameraFollow.transform.rotation = Quaternion.Euler(Mathf.Rad2Deg*(0.5f*Mathf.PI), 0, 0);
		World.cameraFollow.camera.orthographic = true;
	}
	
	/// <summary>
	/// -1 means idle; OnActivate sets it to 0, and Update then counts at 30 per second.
	/// </summary>
	float time = -1;
	FlagConditionChanged	activateEvent;
	
	const float maximumHeight = 150;
	const float heightOrigo = 391;
	
	const float zNear = 0.2f;
	
	
	
	bool isDone = false;
	
	public TempleEffect()
	{
		activateEvent = new FlagConditionChanged((int)Global.Flags.TempleIsActive);
		activateEvent.Callback += OnActivate;
		
		gravity = -5;
		
		upForce = -gravity + 1f;
		
		upForceDelta = 0.05f;
		
		maximumUpForce = -gravity*(1.72f);
	}
	
	public void Dispose()
	{
		if (activateEvent != null)
		{
			activateEvent.Callback -= OnActivate;
			activateEvent.Dispose();
			activateEvent = null;
		}
	}
	
	void OnActivate()
	{
		time = 0;
	}
	
	float gravity;
	
	float upForce;
	float maximumUpForce;
	float upForceDelta;
	float velocity;
	
	float z;
	
	RotationAngle rotation = new RotationAngle(0);
	
	bool triggeredFadeOut = false;
	bool didTriggerEffectNotify = false;
	
	public override void Update ()
	{
		if (time == -1)
			return;
		
		if (time == 0)
		{
            World.TriggerFlag((int)Global.Flags.TempleEffectInit);
			ObjectPool.instance.GetObjectForType<Shockwave>().Play("Big", World.vessel.transform.position, 0.3f, 40);
			SetupCamera();
		}
		else
		if (time >= 50 && !didTriggerEffectNotify)
		{
			didTriggerEffectNotify = true;
			World.TriggerFlag((int)Global.Flags.TempleEffectNotify);
		}
		
		// Grows by 1.5 per second from 6. Past the cap of 8.6 (5 × 1.72), after about 1.7 seconds,
		// both upForce and its growth are zeroed, leaving only gravity.
		upForce += upForceDelta * Time.deltaTime*30;
		
		// Avoid trying to go up forever
		if (upForce > maximumUpForce)
		{
			upForce = maximumUpForce;
			upForceDelta = 0;
			upForce = 0;
		}
		else
		if (upForce < 0) 
			upForce = 0;
		
		velocity += upForce * Time.deltaTime*30;
		
		// Always have gravity
		velocity += gravity * Time.deltaTime*30;

		
		if (velocity < 0)
		{
			RotationAngle r = new RotationAngle(Mathf.PI/16);
			// Yaw only follows a falling velocity: at -100 it is π/16 × 0.5 ≈ 0.098 radians.
			rotation.Radians = r.Radians*-velocity*0.005f;
		}
		
		z += velocity * Time.deltaTime;
		// -391 is -heightOrigo, the point where the camera height reaches 0.
		if (z < -391)
		{
			World.TriggerFlag((int)Global.Flags.TempleEffectDone);
			
			
			time = -1;
			RestoreCamera();
			isDone = true;
			return;
		}
		else
		if (z < -70 && !triggeredFadeOut)
		{
			World.TriggerFlag((int)Global.Flags.TempleEffectTriggerFadeIn);
			triggeredFadeOut = true;
		}
		
		
		time += Time.deltaTime*30;
		UpdateCamera();
		
	}
	
	public bool IsActive()
	{
		return time != -1 && !isDone;
	}
}
