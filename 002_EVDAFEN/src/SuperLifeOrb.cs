/*
 * A pickup that gives the vessel an extra life on contact. It removes itself as it nears the
 * screen whenever the vessel reports that it does not want it at the orb's life cap.
 */
using UnityEngine;

public class SuperLifeOrb : Entity
{
	private tk2dAnimatedSprite _animatedSprite;
	private tk2dAnimatedSprite animatedSprite
	{
		get
		{
			if(_animatedSprite == null)
			{
				_animatedSprite = GetComponentInChildren<tk2dAnimatedSprite>();
			}
			return _animatedSprite;
		}
	}
	private int maxlives;
	private bool _isOn = true;
	
	void Start () {
		// The cap combines a per-level parameter with a build-wide offset.
		maxlives = GetParameterInt("maxlives") + BuildSettings.Current.SuperLifeOffset;
	}
	
	void Update () {
		if (!_isOn){
			return;
		}
		if(World.vessel != null && !World.vessel.WantsSuperLifeOrbWithMaxLives(maxlives))
		{
			if(World.IsAboutToShowOnScreen(transform.position.z, 30) )
			{
				Destroy(gameObject);
				return;
			}
		}
	}
	
	void OnTriggerEnter(Collider other){
		if (!_isOn){
			return;
		}
		if(!other.CompareTag("Player")){
			return;
		}
		// Switching off first makes later trigger contacts return early, so the life is granted
		// once.
		turnOff();
		World.vessel.TriggerExtraLife();
		SpawnParticle();
	}

	void SpawnParticle()
	{
		ObjectPool.instance.GetObjectForType< Particle >().Play("2", World.vessel.transform.position, 2f);
	}
	
	public void turnOff(){
		_isOn = false;
		animatedSprite.Play("SuperLifeOrbOff");
	}
}
