/*
 * A marker component; the vessel treats any collider carrying it as a shield pickup.
 */
using UnityEngine;

public class StarfighterShieldPickupEntity : Entity {
}
