/*
 * Slot that captures the player's vessel. Entering its trigger disables the vessel's movement.
 * Each FixedUpdate then pulls the vessel toward the slot until it is within caughtDistance, when
 * it snaps into place, plays a stop sound and fires its flag once.
 */
using UnityEngine;

public class MagnetVesselSlotEntity : Entity
{
    public int flag;    
    public AudioClip endLevelVesselStopSound;

    private bool catched = false;
    private bool vesselCloseby = false;    

    /// <summary>
    /// InitWithWorldEndSequence lowers this to 1.
    /// </summary>
    private float caughtDistance = 4;
    protected override void Awake()
    {
        base.Awake();        
        catched = false;
    }

    /// <summary>
    /// InitParameters also sets flag, from the flag parameter, so whichever of the two runs last
    /// decides the flag.
    /// </summary>
    public void InitWithWorldEndSequence (Vector3 p)
    {
        flag = 97;
        transform.position = p;
        caughtDistance = 1;
        
    }
    
    public override void InitParametersInEditor()
    {
        base.InitParametersInEditor();
        InitParameters();
    }

    public override void InitParametersInRuntime()
    {
        base.InitParametersInRuntime();
        InitParameters();
    }

    protected void InitParameters()
    {       
        flag = GetParameterInt("flag");
    }

    void FixedUpdate()
    {
        // Nothing happens until the vessel enters the trigger, and nothing happens after it is
        // caught.
        if (catched || ! vesselCloseby)
            return;

        Vector3 from = transform.position;        
        Vector3 delta = World.vessel.transform.position;
    
        // Closes 20 percent of the x gap and 8 percent of the z gap per thirtieth of a second.
        // With a 0.02 second step, a 10-unit x gap shrinks by 1.2.
        delta.x += (from.x - delta.x) * 0.2f * Time.deltaTime * 30;
        delta.z += (from.z - delta.z) * 0.08f * Time.deltaTime * 30;
    
        World.vessel.rigidbody.MovePosition(delta);
        World.vessel.DisableMovement();
        if (!catched && (EVDAFEN.Math.Distance2d(World.vessel.transform.position, from)) < caughtDistance)
        {            
            OnCatched();
        } 
        
    }

    private void OnCatched()
    {
        catched = true;
		World.vessel.rigidbody.MovePosition(transform.position);        
        EVDAFEN.Audio.Play("endLevelVesselStopSound", endLevelVesselStopSound);
		World.TriggerFlag(flag);
    }


    void OnTriggerEnter(Collider collider)
    {        
        if (catched)
            return;

        if (collider.CompareTag("Player"))
        {
            vesselCloseby = true;                                       
            World.vessel.DisableMovement();
        }
    }	
}
