/*
 * Oscillates the object along x, or along z when isVertical, as a sine around its start
 * coordinate. The speed comes from the difficulty settings, and difficulty signals rescale it.
 * Once its z is in a frozen zone, the object registers with the freeze manager and stops moving
 * until Defrost.
 */
using UnityEngine;

public class MovingObstacle : Entity, IFreezable
{
	public float phase;
	public float amplitude = 2f;
	public bool isVertical;
	public float[] speedSetting = new float[]{3f, 3f};
	float speed;
	float originalSpeed;
	Transform _transform;
	Rigidbody _rigidbody;
	Vector3 tmp = Vector3.zero;

	bool _isFrozen;
	float startpos;
	
	protected override void Awake ()
	{
		base.Awake ();
		World.SignalDifficultyChanged += SetDifficultyTo;
		speed = originalSpeed = UserSettings.GetDifficultValue(speedSetting);
		
		_transform = transform;
		_rigidbody = rigidbody;
	}
	
	void SetDifficultyTo(float delta)
	{
		speed = delta * originalSpeed;
	}
	void OnDisable()
	{
		World.SignalDifficultyChanged -= SetDifficultyTo;
	}
	
	void Start()
	{
		if (isVertical)
		{
			startpos = _transform.position.z;
		}
		else
		{
			startpos = _transform.position.x;
		}
		tmp = _transform.position;
	}
	
	void Update()
	{
		if (_isFrozen) return;
		if (World.IsFrozen(_transform.position.z))
		{
			World.FreezeManager.AddToFrozenObjects(this);
			_isFrozen = true;
		}
	}
	
	private void FixedUpdate()
	{
		if (_isFrozen) return;
		// The period is 10 / speed seconds, so speed 3 gives about 3.33 s.
		float angularSpeed = (float)(2.0 * System.Math.PI / 10) * speed;
		// Phase is in whole cycles, so 0.5 starts half a cycle ahead.
		float pos = startpos + Mathf.Sin(Time.time * angularSpeed + phase * (float)System.Math.PI * 2) * amplitude;
		if (isVertical)
		{
			tmp.z = pos;
		}
		else
		{
			tmp.x = pos;
		}
		_rigidbody.MovePosition(tmp);
	}

	public void Defrost()
	{
		_isFrozen = false;
	}
}
