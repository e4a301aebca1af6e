/*
 * Holds one arm segment's bar and joint sprites and hurts the player on trigger contact until
 * doesDamage is cleared. Setup finds the child sprite named Bar and expects Joint to be assigned
 * already, taking the CthulhuJoint from it.
 */
using UnityEngine;

public class CthulhuBar : MonoBehaviour
{
    public tk2dSprite Bar;
    public tk2dSprite Joint;
    public CthulhuJoint cthulhuJoint;

    public bool doesDamage = true;

    public void Setup()
    {
        tk2dSprite[] temp = GetComponentsInChildren<tk2dSprite>();
        foreach (tk2dSprite i in temp)
        {
            if (i.gameObject.name == "Bar")
            {
                Bar = i;
                break;
            }
        }
        cthulhuJoint = Joint.GetComponent<CthulhuJoint>();
        Joint = cthulhuJoint.gameObject.GetComponent<tk2dSprite>();
    }

    void OnTriggerEnter(Collider c)
    {
        if (!doesDamage)
        {
            return;
        }

        if (!c.CompareTag("Player"))
        {
            return;
        }

        World.vessel.TriggerRecieveDamage();
    }
}
