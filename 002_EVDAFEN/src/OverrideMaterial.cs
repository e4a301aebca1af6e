/*
 * On Start, replaces the required tk2d sprite's renderer material with the assigned Material.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dBaseSprite))]
public class OverrideMaterial : MonoBehaviour {
	public Material Material;
	void Start()
	{
		GetComponent<tk2dBaseSprite>().renderer.material = Material;
	}
}
