/*
 * Stretches a streak sprite along x by how close the entity's z is to the camera's y plus 100. It
 * is disabled until the game's pre-start callback runs.
 */
using UnityEngine;

public class FlareEntity : Entity {
  public tk2dSprite Streak;
  private const float MIN_SCALE = 0.5f;
  private const float MAX_SCALE = 7f;

  private float flareScale;

  private float minFlareScale = MIN_SCALE;
  private float maxFlareScale = MAX_SCALE;


  protected override void Awake() {
    base.Awake();

    flareScale = minFlareScale;
    
    enabled = false;
    World.GamePreStartOnce(GamePreStart);
  }

  void GamePreStart() {
    enabled = true;
  }

  void Update() {
    float distance = Mathf.Abs(World.CameraManager.cameraPosition.y + 100f - transform.position.z);
    float interpolator = distance / 130f;
    
    if (distance > 130f) {
      flareScale = minFlareScale;
    } else {
      // Distance 0 gives 7, distance 65 gives 3.75, and anything past 130 stays at 0.5.
      flareScale = minFlareScale + (1f - interpolator) * (maxFlareScale - minFlareScale);
    }
    
    Streak.transform.localScale = new Vector3(flareScale, 1f, 1.2f);
  }
}
