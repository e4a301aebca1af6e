/*
 * Draws a Puck-tagged object toward the slot centre while it overlaps the trigger, raising its
 * drag and pushing it harder the farther out it is. Within half a unit, the puck is destroyed, the
 * slot marks itself occupied, the slot triggers its flag and effects play 0.3 s later.
 */
using UnityEngine;

public class PuckSlot : Entity
{
	bool _occupied;
	
	public AudioClip Sfx;
	tk2dSprite _sprite;
	
	static int audioIndex = 0;
	
	protected override void Awake ()
	{
		base.Awake ();
		_sprite = GetComponentInChildren<tk2dSprite>();
	}

	void OnTriggerStay(Collider other)
	{
		if (_occupied) return;
		if (!other.CompareTag("Puck")) return;
		
		other.rigidbody.drag = 3f;
		Vector2 v = new Vector2(other.transform.position.x-transform.position.x, other.transform.position.z-transform.position.z)*2f;
		if (v.sqrMagnitude < 1f)
		{
			_occupied = true;
			Destroy(other.gameObject);
			_sprite.spriteId = _sprite.GetSpriteIdByName("puck/1");

			Invoke("PlayEffects", 0.3f);
			World.TriggerFlag(GetParameterInt("flag"));
		}
		else
		{
			other.rigidbody.AddForce(new Vector3(-v.x, 0, -v.y), ForceMode.Impulse);
		}
	}

	void PlayEffects()
	{
		_sprite.spriteId = _sprite.GetSpriteIdByName("puck/2");
		ObjectPool.instance.GetObjectForType<Shockwave>().Play("", transform.position, 0.6f, 15);
		ObjectPool.instance.GetObjectForType<Blast>().Play(transform.position, 0.6f, 3);
		EVDAFEN.Audio.Play("PuckSlot"+audioIndex, Sfx);
		// audioIndex is static, so all slots share one rotation through five names.
		audioIndex = (audioIndex + 1) % 5;
	}
}
