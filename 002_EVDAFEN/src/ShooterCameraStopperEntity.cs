using UnityEngine;

/// <summary>
/// Where the Starfighter mode's scrolling ends, as before a boss: once the scrolling view reaches
/// it (it comes within the screen, at the view's top edge), the Starfighter camera's Speed goes to
/// 0, so the view and the ship's pace halt there.
/// </summary>
public class ShooterCameraStopperEntity : Entity
{
	private bool hasStopped;

	void Update()
	{
		if (hasStopped || World.cameraFollow == null || World.CameraManager == null)
		{
			return;
		}
		// Only the Starfighter's camera scrolls; before the ship spawns there is nothing to stop.
		StarfighterCamera camera = World.CameraManager.FindHighestPriorityCamera() as StarfighterCamera;
		if (camera != null && World.EntityWithinScreen(this))
		{
			camera.Speed = 0f;
			hasStopped = true;
		}
	}
}
