/*
 * Stretches the rod graphic along x to (40 + (n−1)·spacing)/64; 7 bullets spaced 20 apart give
 * 2.5.
 */
using UnityEngine;

public class WindmillRod : Entity {
	public GameObject Gfx;
	public void SetNumberOfBullets(int numberOfBullets, float bulletSpacing){
		float length = 40+(numberOfBullets-1)*bulletSpacing;
		Gfx.transform.localPosition = new Vector3(6,2,0);
		Gfx.transform.localScale = new Vector3(length/64,1,1);
	}
}
