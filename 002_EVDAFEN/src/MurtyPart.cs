/*
 * Base for Murty's damaging parts: while isDead is false, a Player that hits the part by collision
 * or trigger takes one damage. SetLocalPos maps a 2D point onto local x and z.
 */
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class MurtyPart : Entity
{
	public bool isDead;

	public virtual void SetIsDead(bool dead)
	{
		isDead = dead;
	}

	void OnCollisionEnter(Collision collision)
	{
		if (isDead) return;
		if (collision.gameObject.CompareTag("Player"))
		{
			World.vessel.ReceiveDamage(1);
		}
	}
	
	void OnTriggerEnter(Collider collider)
	{
		if (isDead) return;
		if (collider.CompareTag("Player"))
		{
			World.vessel.ReceiveDamage(1);
		}
	}

	public void SetLocalPos(Vector2 position)
	{
		transform.localPosition = new Vector3(position.x, 0, position.y);
	}
}
