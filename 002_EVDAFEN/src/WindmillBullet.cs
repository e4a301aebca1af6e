/*
 * Entity that marks one windmill bullet and holds its sound clip.
 */
using UnityEngine;

public class WindmillBullet : Entity {
	public AudioClip Sfx;

}
