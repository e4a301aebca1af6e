/*
 * Detects when the player is standing over a gap and makes the vessel fall. On two frames out of
 * three, OnTriggerStay either freezes this component, if World reports its z as frozen, or runs
 * one shared check per World.SignalUpdate step across all instances, using a static flag that
 * onClearFrame clears. The check is skipped while the vessel is on a moving platform or flip
 * floor, or in the air. Five downward rays around the vessel must each hit an "Abyss"-tagged
 * collider before AbyssPositionZ is set and the overridable TriggerFall runs.
 */
using UnityEngine;

public class AbyssCollision : MonoBehaviour, IFreezable
{
    public float LayerHeight;

    private float z;
    private static int AbyssCountInCollision = 0;
    private static bool LastColliderWasWater = false;

	#region Abyss Optimization static methods
    private static bool _isInitialized = false;
    /// <summary>
    /// Shared by every instance. It is set once a Player contact starts the check, so other abyss
    /// triggers do nothing until onClearFrame resets it.
    /// </summary>
    private static bool _hasRunAbyssFallCheckThisStep = false;
	private static Vector3 p = Vector3.zero;
	private static Ray r = new Ray(Vector3.zero, Vector3.down);
	private static int layermask = (1 << 15);

	private static void Initialize()
	{
		// Static guard, so only the first instance subscribes; otherwise each Start would add
		// another onClearFrame handler.
		if (_isInitialized)
		{
			return;
		}
		_isInitialized = true;

		World.SignalUpdate += onClearFrame;
	}

	private static void onClearFrame()
	{
		_hasRunAbyssFallCheckThisStep = false;
	}
	#endregion Abyss Optimization static methods

	void Start()
	{
		z = transform.position.z;
		Initialize();
	}

	void OnTriggerStay(Collider other)
    {
		// Frames whose count is divisible by 3 are skipped entirely, including the freeze test.
		if (Time.frameCount % 3 == 0) return;

        if (World.IsFrozen(z))
        {
            enabled = false;
            collider.enabled = false;
            World.FreezeManager.AddToFrozenObjects(this);
            return;
        }

        // The flag is only set after the Player tag is confirmed below, so contacts with other
        // objects never use up the step's check.
        if (_hasRunAbyssFallCheckThisStep)
		{
			return;
		}


        GameObject other_root = other.gameObject;

	    if (!other_root.CompareTag("Player"))
	    {
                return;
        }
		_hasRunAbyssFallCheckThisStep = true;
		StandardVessel vessel = World.vessel as StandardVessel;
		if (vessel != null)
		{
			if (vessel.IsOnMovingPlatform > 0)
			{
				return;
			}
            if (vessel.IsOnFlipFloor > 0)
            {
                return;
            }
			if (vessel.IsInAir)
			{
				return;
			}
		}
		else
		{
			return;
		}


		p = vessel.transform.position;
		// Rays start 256 above the vessel and are 256 long, so they reach down to the vessel's own
		// height.
		p.y += 256;

		float dist = 15;
		if (!findEntityAtTag(p, "Abyss"))
		{
			return;
		}
		// Trace with dist 15: the probes are (x,z), (x+15,z), (x-15,z), (x,z+15) and (x,z-15). The
		// first miss returns without falling.
		p.x += dist;
		if (!findEntityAtTag(p, "Abyss"))
		{
			return;
		}
		p.x -= dist*2;
		if (!findEntityAtTag(p, "Abyss"))
		{
			return;
		}
		p.x += dist;
		p.z += dist;
		if (!findEntityAtTag(p, "Abyss"))
		{
			return;
		}
		p.z -= dist*2;
		if (!findEntityAtTag(p, "Abyss"))
		{
			return;
		}


        // Example: Layer 3 gives (3-1)*5-5 = 5; with LayerHeight 20, 5 < 15, so the value becomes
        // 15. The result is never below LayerHeight - 5.
        vessel.AbyssPositionZ = (vessel.Layer - 1) * 5 - 5;
        if (vessel.AbyssPositionZ < LayerHeight - 5)
        {
            vessel.AbyssPositionZ = LayerHeight - 5;
        }

        TriggerFall();
    }

    public virtual void TriggerFall()
    {
        World.vessel.TriggerFall(false);
    }

	private bool findEntityAtTag(Vector3 p, string tag)
	{
		r.origin = p;
		// Uses the static ray, whose direction stays down. Only layer 0 colliders are hit, and the
		// method returns on the first one carrying the tag.
		RaycastHit[] hits = Physics.RaycastAll(r, 256, (1 << 0));
		foreach (RaycastHit hit in hits)
		{
			if (hit.collider.CompareTag(tag))
			{
				return true;
			}
		}
		return false;
	}

	private static bool findEntityAt(Vector3 p)
	{

		r.origin = p;
		return Physics.Raycast(r, 256, layermask);
	}
	
	/// <summary>
	/// Reverses the freeze branch of OnTriggerStay, re-enabling the collider and this component.
	/// </summary>
	public void Defrost()
	{
        collider.enabled = true;
		enabled = true;
	}
}
