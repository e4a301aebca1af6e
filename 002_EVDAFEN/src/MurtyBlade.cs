/*
 * A damaging Murty part that only adds a ReversedDirection flag.
 */
using UnityEngine;

public class MurtyBlade : MurtyPart
{
	public bool ReversedDirection;

}
