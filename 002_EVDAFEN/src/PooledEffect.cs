using UnityEngine;

/// <summary>
/// A short visual effect from the ObjectPool: it plays its sprite's clip where it is put and goes
/// back to the pool (as its own type T) when its time is up.
/// </summary>
public abstract class PooledEffect<T> : Entity where T : PooledEffect<T>
{
	private tk2dAnimatedSprite _sprite;
	private float _timeLeft;
	private float _duration;
	private bool _playing;

	protected tk2dAnimatedSprite Sprite
	{
		get
		{
			if (_sprite == null)
			{
				_sprite = GetComponentInChildren<tk2dAnimatedSprite>();
			}
			return _sprite;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		alwaysAlive = true;
		freezable = false;
	}

	protected void Begin(Vector3 pPosition, string pClip, float pScale, float pDuration)
	{
		transform.position = pPosition;
		transform.localScale = Vector3.one * pScale;
		if (Sprite != null)
		{
			Sprite.Play(pClip);
		}
		_timeLeft = _duration = pDuration;
		_playing = true;
	}

	/// <summary>
	/// pProgress runs from 0 to 1 over the effect's time.
	/// </summary>
	protected virtual void Animate(float pProgress)
	{
	}

	protected virtual void Update()
	{
		if (!_playing)
		{
			return;
		}
		_timeLeft -= Time.deltaTime;
		Animate(_duration > 0f ? 1f - Mathf.Max(_timeLeft, 0f) / _duration : 1f);
		if (_timeLeft <= 0f)
		{
			_playing = false;
			ObjectPool.instance.PoolObject((T)this);
		}
	}
}

/// <summary>
/// A ring that grows from its scale at its speed; Inverse makes it shrink instead.
/// </summary>
public class Shockwave : PooledEffect<Shockwave>
{
	private const float Duration = 0.5f;
	private float _scale;
	private float _speed;
	private bool _inverse;

	public Shockwave Play(string pType, Vector3 pPosition, float pScale, float pSpeed)
	{
		_scale = pScale;
		_speed = pSpeed;
		_inverse = false;
		Begin(pPosition, "Shockwave" + pType, pScale, Duration);
		return this;
	}

	public Shockwave Inverse()
	{
		_inverse = true;
		return this;
	}

	protected override void Animate(float pProgress)
	{
		float t = _inverse ? 1f - pProgress : pProgress;
		transform.localScale = Vector3.one * _scale * (1f + _speed * Duration * t);
	}
}

/// <summary>
/// A flash that grows from its scale at its speed.
/// </summary>
public class Blast : PooledEffect<Blast>
{
	private const float Duration = 0.4f;
	private float _scale;
	private float _speed;

	public void Play(Vector3 pPosition, float pScale, float pSpeed)
	{
		_scale = pScale;
		_speed = pSpeed;
		Begin(pPosition, "Blast", pScale, Duration);
	}

	protected override void Animate(float pProgress)
	{
		transform.localScale = Vector3.one * _scale * (1f + _speed * pProgress);
	}
}

public class WaterSplashEntity : PooledEffect<WaterSplashEntity>
{
	public void Play(Vector3 pPosition)
	{
		Begin(pPosition, "WaterSplash", 1f, 1f);
	}
}

public class ExplosionEntity : PooledEffect<ExplosionEntity>
{
	public void Explode(Vector3 pPosition, float pScale)
	{
		Begin(pPosition, "Explosion", pScale, 1f);
	}
}
