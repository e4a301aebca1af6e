/*
 * Energy pickup trigger. When a Player-tagged object enters, the vessel is asked to accept energy
 * of this color. Only if it accepts does a sound play and a pooled shockwave spawn at the vessel
 * graphics, parented to the vessel so it moves with it.
 */
using UnityEngine;

public class EnergySourceCollision : MonoBehaviour
{
    public const int NONE = 0;
    public const int RED = 1;
    public const int BLUE = 2;
    public const int GREEN = 3;

	public int color = NONE;

    public AudioClip Sfx;
	
    private void OnTriggerEnter(Collider other)
    {
        GameObject other_root = other.gameObject;
        if (!other_root.CompareTag("Player"))
        {
            return;
        }

        if (World.vessel.TriggerEnergy(color))
        {
            EVDAFEN.Audio.Play("energy", Sfx, World.vessel.transform);

            // Both NONE and RED fall through to "Red".
            var colorText = "Red";
            switch (color)
            {
                case BLUE:
                    colorText = "Blue";
                    break;
                case GREEN:
                    colorText = "Green";
                    break;
            }

            var shockwave = ObjectPool.instance.GetObjectForType<Shockwave>();
            shockwave.Play(colorText, World.vessel.Gfx.transform.position, 0.3f, 8);
            // Parenting happens after Play, so the shockwave starts at the graphics position and
            // then follows the vessel.
            shockwave.transform.parent = World.vessel.transform;
        }
    }
}
