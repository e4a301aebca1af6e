/*
 * Adds random jitter as the mixer's child camera. Flag conditions 100 and 101 set the shake amount
 * to 2 or 3. Each update decays the amount by 6 per second and sets localPos to random offsets up
 * to ±6×amount on both axes, which WorldPos adds to the parent's position.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class CameraShaker : GameCamera
{
    private FlagConditionChanged shakeCondition;
    private FlagConditionChanged shakeBigCondition;
    private float shakeAmount = 0;


	public CameraShaker(Vector2 p) : base(p)
    {
        shakeCondition = new FlagConditionChanged(100);
        shakeCondition.Callback += OnShake;

        shakeBigCondition = new FlagConditionChanged(101);
        shakeBigCondition.Callback += OnShakeBig;
	}

    private void OnDestroy()
    {
        if (shakeCondition != null)
        {
            shakeCondition.Callback -= OnShake;
            shakeCondition.Dispose();
            shakeCondition = null;
        }

        if (shakeBigCondition != null)
        {
            shakeBigCondition.Callback -= OnShakeBig;
            shakeBigCondition.Dispose();
            shakeBigCondition = null;
        }
    }

    public override void UpdateCamera()
    {
        // After decay reaches zero, the line below has already run once with amount 0, leaving
        // localPos at (0,0).
        if (shakeAmount == 0f)
        {
            return;
        }

        if (shakeAmount > 0)
        {
            // Example: starting at 2, the amount drops below 0.1 after about 1.9/6 ≈ 0.32 seconds.
            shakeAmount -= 6.0f * Time.deltaTime;

            if (shakeAmount <= 0.1f)
            {
                shakeAmount = 0f;
            }
        }

        // At amount 3, the offset can reach ±18 units per axis.
        localPos.x = UnityEngine.Random.Range(-1f, 1f)*shakeAmount*6;
        localPos.y = UnityEngine.Random.Range(-1f, 1f)*shakeAmount*6;
    }

    private void OnShake()
    {
        shakeAmount = 2f;
    }

    private void OnShakeBig()
    {
        shakeAmount = 3f;
    }
}
