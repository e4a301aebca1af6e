/*
 * Catches the vessel at level end. The first Player trigger contact makes the vessel kinematic,
 * and each frame then pulls it toward the shuttle until it is within 5 units, which starts a
 * counter. After that the side clamps close, at counter 4 the vessel is parented to the shuttle's
 * origin, and past 40 the fly-away animation plays.
 */
using UnityEngine;

public class OutroShuttle : Entity
{
	private float clamps = 0f;
	private bool _hasPlayedEndLevelFlyAway = false;
	private bool _hasPlayedEndLevelClaws = false;
	public GameObject GfxShuttle;
	public GameObject GfxShuttleLeft;
	public GameObject GfxShuttleRight;
	
	public AudioClip SfxClaws;
	public AudioClip SfxFlyAway;
	public AudioClip SfxVesselStop;

	public OutroShuttle() : base()
	{
	}

	Transform _transform;
	void OnEnable()
	{
		_transform = transform;
	}
	protected override void OnDestroy ()
	{
		base.OnDestroy();
		GfxShuttle = null;
		GfxShuttleLeft = null;
		GfxShuttleRight = null;
	}
	
	/// <summary>
	/// -1000 marks the vessel as not yet caught; MoveVesselTowardsShuttle sets this to 0 on
	/// arrival.
	/// </summary>
	float catchCounter = -1000;

	private static string ANIMATION_NAME = "animation";
	private bool _hasTouchedShuttle = false;
	private Transform _vesselTransform;
	
	void OnTriggerEnter (Collider other)
	{
		if (!other.CompareTag("Player")) return;
		if (_vesselTransform == null)
		{
			_vesselTransform = World.vessel.transform;
			World.vessel.rigidbody.isKinematic = true;
		}
		_hasTouchedShuttle = true;
	}
	
	void MoveVesselTowardsShuttle ()
	{
		Vector3 vesselPos = _vesselTransform.position;
		// Covers 20% of the x gap and 8% of the z gap per frame at 30 fps.
		Vector3 dir = new Vector3((_transform.position.x - vesselPos.x) * 0.2f, 0, (_transform.position.z - vesselPos.z) * 0.08f);
		vesselPos += dir * Time.deltaTime * 30;
		_vesselTransform.position = vesselPos;
		// Keeps the vessel from passing the shuttle on z.
		if (vesselPos.z > _transform.position.z)
		{
			_vesselTransform.position = new Vector3(vesselPos.x, 0, _transform.position.z);
		}
		if ((_vesselTransform.position-_transform.position).magnitude < 5f && catchCounter == -1000)
		{
			catchCounter = 0;
			EVDAFEN.Audio.Play("vesselstop", SfxVesselStop);
		}
	}

	void Update ()
	{
		if (Time.deltaTime == 0 || !_hasTouchedShuttle) return;
		if (catchCounter == -1000)
		{
			MoveVesselTowardsShuttle();
		}
		else
		{
			if (catchCounter >= 4f && !_hasPlayedEndLevelClaws)
			{
				_hasPlayedEndLevelClaws = true;
				EVDAFEN.Audio.Play("claws", SfxClaws);
				_vesselTransform.parent = _transform;
				_vesselTransform.localPosition = new Vector3(0, 0, 0);
			}
			if (catchCounter >= 0)
			{
				// Closes at 150 units per second up to 97, which leaves the left clamp at x -71
				// and the right at 3.
				clamps += 5 * Time.deltaTime * 30;
				if (clamps >= 62 + 35)
				{
					clamps = 62 + 35;
				}
			}
			if (catchCounter > 40f && !_hasPlayedEndLevelFlyAway)
			{
				_hasPlayedEndLevelFlyAway = true;
				EVDAFEN.Audio.Play("flyaway", SfxFlyAway);
				animation.Play(ANIMATION_NAME);
			}
			// Counts 30 per second, so 4 is about 0.13 s and 40 about 1.33 s.
			catchCounter += Time.deltaTime * 30;
			GfxShuttleLeft.transform.localPosition = new Vector3(-168f + clamps, 64f, 0);
			GfxShuttleRight.transform.localPosition = new Vector3(100f - clamps, 64f, 0);
		}
	}
}
