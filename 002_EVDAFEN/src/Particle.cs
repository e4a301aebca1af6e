/*
 * A pooled sprite particle. Play places it 40 units above pos, scales it to twice the given scale,
 * rotates the sprite and runs clip "Particle"+type at 30 fps. Unless it loops, the particle
 * returns to the pool when the clip ends. The overloads that take a speed also push it through an
 * AnimatedParticleEntity, which is reused on later plays.
 */
using UnityEngine;

public class Particle : Entity
{
	tk2dAnimatedSprite _sprite;
	Transform _transform;
	
	AnimatedParticleEntity anim;
	public LightEntity lightEntity;
	
	protected override void Awake ()
	{
		base.Awake ();
		_sprite = GetComponentInChildren<tk2dAnimatedSprite>();
		_transform = transform;
		_sprite.Stop();
		SetChildedLight(false);
	}
	public void Play(string type, Vector3 pos, float scale, float pSpeed, bool shouldLoop)
	{
		Play(type, pos, scale, pSpeed, shouldLoop, new RotationAngle(Random.value * Mathf.PI * 2));
	}

	public void SetChildedLight(bool on)
	{
		lightEntity.SetVisible(on);
	}

	public void Play(string type, Vector3 pos, float scale, float pSpeed, bool shouldLoop, RotationAngle angle)
	{
		Play(type, pos, scale, shouldLoop, angle);
		anim = gameObject.GetComponent<AnimatedParticleEntity>();
		if (anim == null) 
			anim = gameObject.AddComponent<AnimatedParticleEntity>();
		else  anim.enabled = true;

		// The push uses its own random angle, separate from the sprite rotation passed in.
		anim.Push(this, Random.value * Mathf.PI * 2, pSpeed);
		
		if (shouldLoop)
		{
			_sprite.SetFrame(Random.Range(0, _sprite.CurrentClip.frames.Length));
		}
	}

	public Particle Play(string type, Vector3 pos, float scale = 1.5f)
	{
		Play(type, pos, scale, false, new RotationAngle(Random.value * Mathf.PI * 2));
		return this;
	}
	public void Play(string type, Vector3 pos, float scale, bool shouldLoop, RotationAngle angle)
	{
		float s = scale*2;
		_transform.position = pos + new Vector3(0, 40, 0);
		_sprite.Play ("Particle"+type);

		if (_sprite.CurrentClip == null)
		{
			Debug.LogError ("Missing animation "+"Particle"+type);
			ReturnToObjectPool();
			return;
		}
		_sprite.CurrentClip.fps = 30f;
		// Cancels a pending return from an earlier play, so a reused particle is not pooled
		// partway through its new clip.
		CancelInvoke ("ReturnToObjectPool");
		if (!shouldLoop)
		{
			Invoke ("ReturnToObjectPool", AnimationLength(_sprite.CurrentClip));
		}
		_transform.localScale = new Vector3(s, s, 1);
		_sprite.transform.localEulerAngles = new Vector3(0, 0, (float) angle.Degrees);
	}

	/// <summary>
	/// Frame count over fps: 12 frames at 30 fps last 0.4 s.
	/// </summary>
	public float AnimationLength(tk2dSpriteAnimationClip currentClip)
	{
		return currentClip.frames.Length/currentClip.fps;
	}
	
	public void ReturnToObjectPool()
	{
		// Stops a second pooling, for example when both the scheduled return and a direct call
		// run.
		if (IsPooled) return;
		SetChildedLight(false);
		_sprite.Stop ();
		if(anim != null)
			anim.enabled = false;
		ObjectPool.instance.PoolObject(this);
	}
}
