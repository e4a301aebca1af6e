/*
 * Moves the rigidbody along +z at 120 units per second and, unless frozen, calls the vessel's
 * TriggerSpike when the Player enters its trigger.
 */
using UnityEngine;

public class MatrixChaser : Entity
{
	Transform _transform;
	Rigidbody _rigidbody;
	
	void Start()
	{
		_transform = transform;
		_rigidbody = rigidbody;
	}
	
	void FixedUpdate()
	{
		if (IsFrozen) return;
		_rigidbody.MovePosition(_transform.position + new Vector3(0, 0, 120f * Time.deltaTime));
	}
	
	void OnTriggerEnter(Collider pCollider)
	{
		if (IsFrozen) return;
		if (!pCollider.CompareTag("Player")) return;
		World.vessel.TriggerSpike();
	}
}
