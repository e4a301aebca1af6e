/*
 * Keeps this always-alive background entity following the camera window in x and z each frame,
 * leaving height unchanged.
 */
using UnityEngine;
using EVDAFEN;

public class StarfighterBackgroundEntity : Entity {

	protected override void Awake () {
		base.Awake();
		alwaysAlive = true;
	}
	private void Update () {
		Vector3 parentPos = transform.position;
		parentPos.x = World.cameraFollow.windowPosX;
		parentPos.z = World.cameraFollow.windowPosZ;
		transform.position = parentPos;
	}
}
