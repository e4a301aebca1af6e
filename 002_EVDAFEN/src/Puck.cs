/*
 * Pushes a puck away from layer-8 surfaces it touches. When it has touched both the Player and
 * something else since the last FixedUpdate, it is kicked out along that other contact's normal.
 */
using Vector3 = UnityEngine.Vector3;
using UnityEngine;

public class Puck : Entity
{
	bool _collisionWithVessel;
	bool _collisionWithOther;
	
	Rigidbody _rigidbody;
	
	Vector3 _repulse = Vector3.zero;
	
	void Start()
	{
		_rigidbody = rigidbody;
	}
	
	void OnCollisionStay(Collision pCollision)
	{
		if(pCollision.gameObject.layer == 8 && pCollision.contacts.Length > 0) {
			_rigidbody.AddForce(pCollision.contacts[0].normal * 10f, ForceMode.Impulse);
		}
		if (pCollision.gameObject.CompareTag("Player"))
		{
			_collisionWithVessel = true;
		}
		else
		{
			if (pCollision.contacts.Length>0)
			{
				_collisionWithOther = true;
				_repulse = pCollision.contacts[0].normal*20f;
			}
		}
	}
	
	void FixedUpdate()
	{
		if (_collisionWithVessel && _collisionWithOther)
		{
			_rigidbody.AddForce(_repulse, ForceMode.Impulse);
		}
		// The flags are cleared every step, so the kick repeats only while both contacts persist.
		_collisionWithVessel = _collisionWithOther = false;
	}
}
