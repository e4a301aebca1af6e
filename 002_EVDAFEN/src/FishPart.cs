/*
 * One segment of the chained enemy. It passes bullet trigger hits, tagged with its index, to Hit
 * subscribers, and deals 1 damage to the vessel on contact with the player. It picks its cap and
 * bone sprites from its index and damage count.
 */
using UnityEngine;
 
public class FishPart : Entity {
  public int index;
  public tk2dSprite Bone;
  public tk2dSprite Cap;


  public event System.Action<int, Transform> Hit;
  private void OnCollisionEnter(Collision e) {
    if(e.gameObject.CompareTag("Player"))
      World.vessel.ReceiveDamage(1);
  }

  private void OnTriggerEnter(Collider e) {
    if(e.CompareTag("Bullet"))
      if(Hit != null) Hit(index, transform);
  }
  
  public void Die() {
    rigidbody.freezeRotation = true;
    rigidbody.velocity = Vector3.zero;
    collider.enabled = false;
    UpdateGfx(4);
  }
 
  public void UpdateGfx(int health) {
    Cap.spriteId  = Cap.GetSpriteIdByName("fish-parts/" + GetSpriteId(index, health));
    // A health of 4 means the segment is dead and selects bone sprites offset by 4 from the index.
    Bone.spriteId = Bone.GetSpriteIdByName("fish-bone/" + (index + (health == 4 ? 4 : 0)));
  }
  
  static int GetSpriteId(int part, int health) {
    var fadeIndex  = 3 - part;
    var damageIndex = health;
    // For example, part 0 with health 2 gives 2 + 3*5 = 17, and part 3 with health 0 gives 0.
    return damageIndex + fadeIndex*5;
  }
}
