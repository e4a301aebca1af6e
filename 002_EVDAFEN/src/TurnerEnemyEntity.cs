/*
 * Draws a one-hit shooter enemy whose 16 direction frames follow its angle. Init picks the red or
 * normal frame set, and that choice decides which shared table Update reads.
 */
using UnityEngine;
using EVDAFEN;

public class TurnerEnemyEntity : ShooterEnemyEntity {
	
	private tk2dSprite sprite;
	
	private static int[] spriteIDsRed;
	private static int[] spriteIDs;
    private bool red;
	
	private float prevDecent;

    public void Init(Vector3 p, float angle, int pIndex, bool pRed)
    {
		sprite = GetComponentInChildren<tk2dSprite>();
        // Health is set before the base Init runs.
        maxHealth = 1;
        base.Init(p, angle, pIndex);
        red = pRed;
        if (red)
        {
            if(spriteIDsRed == null)
            {
                // The frame tables are static, so they are filled once for all instances of each
                // colour.
                spriteIDsRed = sprite.GetFrameIds("Entity_enemy_shooter_one_red/", 16);
            }
            sprite.spriteId = spriteIDsRed[0];
        }
        else
        {
            if (spriteIDs == null)
            {
                spriteIDs = sprite.GetFrameIds("Entity_enemy_shooter_one/", 16);
            }
            sprite.spriteId = spriteIDs[0];
        }
    }

  public override void Update()
    {
        if (IsPooled || Time.timeScale == 0)
        {
            return;
        }
        base.Update();
        
		// This brings negative angles up by whole turns to a non-negative equivalent, and wraps
		// the angle into one turn, before it is mapped onto the 16 direction frames.
		float angleNeg = (angle < 0) ? (Mathf.Ceil(-angle / (Mathf.PI * 2))) * Mathf.PI * 2 : 0;
        // For example, an angle of -π/2 is shifted by 2π to 3π/2, which gives 16 × 0.75 = frame
        // 12.
        float spriteAngle = (16f * ((angle + angleNeg) % (Mathf.PI * 2))) / (Mathf.PI * 2);
        int spriteID = Mathf.Clamp((int)spriteAngle, 0, 15);
        sprite.spriteId = red ? spriteIDsRed[spriteID] : spriteIDs[spriteID];
		
		// The scale is written only when the descent value changes.
		if(currDecent != prevDecent)
		{
			transform.localScale = new Vector3(currDecent, 1, currDecent);
			prevDecent = currDecent;
		}

        transform.localRotation = Quaternion.Euler(90.0f, 0.0f, Mathf.Rad2Deg * -angle);
    }

	public override void RemoveFromWorld()
	{
        ObjectPool.instance.PoolObject(this);
		// Clearing this flag makes the next PostInit run its setup again after reuse.
		hasRunPostInit = false;
	}
}
