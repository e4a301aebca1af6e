/*
 * Rotates the object about its forward axis at seven degrees per second, times rotationScale.
 */
using UnityEngine;

public class MainMenuSpinner : MonoBehaviour
{
	private float rotation;

	public float rotationScale = 1f;

	private void Update()
	{
		this.rotation -= 7f * Time.deltaTime;
		base.transform.rotation = Quaternion.AngleAxis(this.rotation * this.rotationScale, Vector3.forward);
	}
}
