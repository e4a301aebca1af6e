using UnityEngine;

/// <summary>
/// Drifts a particle away in a direction, slowing down as it goes.
/// </summary>
public class AnimatedParticleEntity : MonoBehaviour
{
	private const float Slowdown = 3f;

	private Particle _particle;
	private Vector3 _velocity;

	/// <summary>
	/// pSpeed is in units per 30 Hz frame.
	/// </summary>
	public void Push(Particle pParticle, float pAngle, float pSpeed)
	{
		_particle = pParticle;
		_velocity = new RotationAngle(pAngle).ToVector3() * pSpeed;
	}

	void Update()
	{
		if (_particle == null)
		{
			return;
		}
		_particle.transform.position += _velocity * Time.deltaTime * 30f;
		_velocity *= Mathf.Clamp01(1f - Slowdown * Time.deltaTime);
	}
}
