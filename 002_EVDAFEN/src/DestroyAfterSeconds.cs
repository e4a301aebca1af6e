/*
 * Destroys its own GameObject once more than secondsToLive seconds of scaled game time have passed
 * since Start.
 */
using System;
using UnityEngine;

public class DestroyAfterSeconds : MonoBehaviour
{
	public float secondsToLive = 1f;

	private float _started;

	private void Start()
	{
		_started = Time.time;
	}

	private void Update()
	{
		if (_started + secondsToLive < Time.time)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
