using UnityEngine;

public class PoolObjectAfterSeconds : MonoBehaviour {

	public float secondsToLive = 1;
	float _started;
	Entity _entity;

	void Start()
	{
		_started = Time.time;
		_entity = GetComponent<Entity>();
	}

	void Update()
	{
		// Timed from Start, or from the last frame spent in the pool once reused; objects without
		// an Entity component are never pooled.
		if (_entity != null && _entity.IsPooled)
		{
			_started = Time.time;
		}
		if (_started + secondsToLive < Time.time && _entity != null)
		{
			ObjectPool.instance.PoolObject(_entity);
		}
	}
}
