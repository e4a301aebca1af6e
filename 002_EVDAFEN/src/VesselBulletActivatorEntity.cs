using UnityEngine;

/// <summary>
/// Gives the vessel that touches it the coloured bullet of its "color" parameter, with the light of
/// its "hasLightEntity" parameter; without a colour it takes the bullet away.
/// </summary>
public class VesselBulletActivatorEntity : Entity
{
    void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player") && World.vessel != null)
        {
            World.vessel.TriggerVesselBullet(Constants.GetColorInt(GetParameterString("color")), GetParameterBool("hasLightEntity"));
        }
    }
}
