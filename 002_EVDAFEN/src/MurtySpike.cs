/*
 * A damaging Murty part with no behaviour beyond MurtyPart.
 */
using UnityEngine;

public class MurtySpike : MurtyPart
{
}
