/*
 * While the player's vessel stays in its trigger, pulls it toward a point 164 units toward
 * negative z from the entity. Once the vessel is within 5 units, it plays a stop sound, shows two
 * HUD messages and ends the level 10 seconds later.
 */
using UnityEngine;

public class Mainframe : Entity
{
    public AudioClip    Sfx;

    bool                _cought;

    void OnTriggerStay(Collider other)
    {
        if (!other.CompareTag("Player"))
            return;

        Vector3 entityPosition = transform.position + new Vector3(0,0,-164);
        Vector3 vesselPosition = World.vessel.transform.position;

        // Closes 20 percent of the x gap and 8 percent of the z gap per thirtieth of a second.
        Vector3 delta = new Vector3 ((entityPosition.x - vesselPosition.x) * 0.2f, 0, (entityPosition.z - vesselPosition.z) * 0.08f) * Time.deltaTime * 30;

        vesselPosition = vesselPosition + delta;
        World.vessel.transform.position = vesselPosition;


        // The vessel is never left past the target's z.
        if (vesselPosition.z > entityPosition.z)
        {
            World.vessel.transform.position = new Vector3(vesselPosition.x, vesselPosition.y, entityPosition.z);
        }

        // _cought makes this run once. The messages appear at about 3.33 and 4.5 seconds.
        if ((World.vessel.transform.position - entityPosition).magnitude < 5.0f && !_cought)
        {
            _cought = true;
            EVDAFEN.Audio.Play("vesselstop", Sfx);
            Invoke("ShowMessage1", 10.0f / 3.0f);
            Invoke("ShowMessage2", 4.5f);
            Invoke("CompleteLevel", 10.0f);
        }

    }

    void ShowMessage1()
    {
        World.hud.ShowMessage(Language.Get("ENTERING"), false);
    }

    void ShowMessage2()
    {
        World.hud.ShowMessage(Language.Get("THE CORE"), false);
    }

    void CompleteLevel()
    {
        World.TriggerEndOfLevel();
    }
}
