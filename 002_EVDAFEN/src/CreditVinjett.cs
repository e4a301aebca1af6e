/*
 * Flickers a sprite's alpha. It stays 0 for 7 seconds after Start, then tweens linearly to a
 * random target between 0 and 0.6 over a random 0.3 to 1 seconds, picking a new target each time
 * one is reached.
 */
using UnityEngine;

public class CreditVinjett : MonoBehaviour {
	private float alpha = 0;
	private float tweenTimeleft = 0;

	private float startAlpha = 0;
	private float targetAlpha = 0.5f;
	private float tweenDuration = 0;
	private float tweenDelta = 0;

	private float startTime;

	private float Delay = 7;

	private tk2dSprite sprite;



	void Start () {
		this.sprite = this.GetComponent<tk2dSprite>();

		startTime = Time.time;
	}
	
	void Update () {

		if(this.startTime + Delay < Time.time)
		{
			this.tweenTimeleft -= Time.deltaTime;
			
			if(this.tweenTimeleft <= 0)
			{
				this.alpha = this.targetAlpha;
				
				this.startAlpha = this.targetAlpha;
				this.targetAlpha = UnityEngine.Random.value * .6f;
				this.tweenDuration = UnityEngine.Random.Range(0.3f, 1f);
				this.tweenTimeleft = this.tweenDuration;
				
				this.tweenDelta = (this.targetAlpha - this.alpha);
			}
			else
			{
				// Example: start 0.2, target 0.5, duration 0.5 s and 0.25 s left give 0.2 + 0.3 ×
				// 0.5 = 0.35.
				this.alpha = this.startAlpha + this.tweenDelta * (1 - this.tweenTimeleft / this.tweenDuration);
			}
		}

		
		this.sprite.color = new Color(1, 1, 1, alpha);
	}
}
