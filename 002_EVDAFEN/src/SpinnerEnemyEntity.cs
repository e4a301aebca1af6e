/*
 * Animates a pooled shooter enemy through a looping 32-frame spin and orients it by its angle. The
 * first Awake loads frame ids into a shared static array; Init restarts at frame 0 with one health
 * point.
 */
using UnityEngine;

public class SpinnerEnemyEntity : ShooterEnemyEntity
{
	private tk2dSprite sprite;

	private static int[] spriteIds;
	
    protected override void Awake()
    {
        base.Awake();

        this.sprite = base.GetComponentInChildren<tk2dSprite>();
        if (SpinnerEnemyEntity.spriteIds == null)
        {
            SpinnerEnemyEntity.spriteIds = this.sprite.GetFrameIds("Entity_enemy_shooter_two/", 32);
        }
    }

    public override void RemoveFromWorld()
    {
        ObjectPool.instance.PoolObject(this);
        this.hasRunPostInit = false;
    }

    public override void Init(Vector3 p, float angle, int pIndex)
    {
        base.Init(p, angle, pIndex);
        this.maxHealth = 1;
        this.sprite.spriteId = this.sprite.GetSpriteIdByName("Entity_enemy_shooter_two/0");
    }

    public override void Update()
    {
        if (this.IsPooled)
        {
            return;
        }
        base.Update();
        // Plays the 32 frames at 30 per second and wraps, so time 2.0 gives 60 mod 32 = frame 28.
        float f = Time.time * 30f % 32f;
        this.sprite.spriteId = SpinnerEnemyEntity.spriteIds[(int)f];
        this.transform.localScale = new Vector3(currDecent, 1f, currDecent);
        // Converts the radian angle to degrees.
        this.transform.localRotation = Quaternion.Euler(90f, 0f, 57.29578f * -this.angle);
    }
}
