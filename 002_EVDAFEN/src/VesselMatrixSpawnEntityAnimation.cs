/*
 * Animates one sprite from a 0 to 1 factor: alpha interpolates linearly, while scale and rotation
 * use the squared factor so they start slowly.
 */
using UnityEngine;

public class VesselMatrixSpawnEntityAnimation 
{
	float startScale;
	float endScale;

	float startRotation;
	float endRotation;

	float startAlpha;
	float endAlpha;

	tk2dSprite sprite;
	GameObject gameObject;
	public VesselMatrixSpawnEntityAnimation (float ss, float es, float sr, float er, float sf, float ef, GameObject s) 
	{
		startScale = ss;
		endScale = es;

		startRotation = sr;
		endRotation = er;

		startAlpha = sf;
		endAlpha = ef;

		gameObject = s;

		sprite = s.GetComponent<tk2dSprite>();
	}

	float scale;
	float alpha;
	float rotation;

	public void Update(float factor)
	{
		float accFactor = factor*factor;

		scale = (endScale-startScale)*accFactor;
		scale += startScale;

		// Start 0, end 1, factor 0.5: the squared factor is 0.25, giving scale 0.25, then 0.5 +
		// 0.0625 = 0.5625; factor 1 gives 1.5.
		scale = 0.5f+scale*scale;

		alpha = (endAlpha-startAlpha)*factor;
		alpha += startAlpha;

		rotation = (endRotation-startRotation)*accFactor+startRotation;

		sprite.color = new Color(1, 1, 1, alpha);
		gameObject.transform.localRotation = Quaternion.AngleAxis(rotation, Vector3.forward);
		gameObject.transform.localScale = Vector3.one*scale;


	}

	
}
