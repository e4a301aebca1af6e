using UnityEngine;

/// <summary>
/// A wave of the Starfighter mode's enemies. Once the scrolling view reaches it (it comes within
/// the screen), it takes count enemies of its type from the ObjectPool and Inits them all at its
/// position along its angle, by their index, so they come in one after another (see
/// ShooterEnemyEntity). The parameters set the fields of the same names.
/// </summary>
public class ShooterEnemyWaveEntity : Entity
{
	/// <summary>
	/// 0 turners (Entity_enemy_shooter_one), 1 spinners (Entity_enemy_shooter_two).
	/// </summary>
	public int type;
	public int count;
	/// <summary>
	/// The heading in degrees: 0 along +x, 90 up the level, -90 down it.
	/// </summary>
	public float angle;
	/// <summary>
	/// Degrees each enemy turns by per 30 Hz frame.
	/// </summary>
	public float turnSpeed;
	/// <summary>
	/// Turners only: the red ones.
	/// </summary>
	public bool red;
	/// <summary>
	/// Seconds between each enemy's shots at the ship; 0, none.
	/// </summary>
	public float reloadTime;

	private bool hasSent;

	void Update()
	{
		if (hasSent || World.cameraFollow == null || !World.EntityWithinScreen(this))
		{
			return;
		}
		hasSent = true;
		for (int i = 0; i < count; i++)
		{
			ShooterEnemyEntity enemy;
			if (type == 1)
			{
				SpinnerEnemyEntity spinner = ObjectPool.instance.GetObjectForType<SpinnerEnemyEntity>();
				spinner.transform.parent = transform.parent;
				spinner.Init(transform.position, angle * Mathf.Deg2Rad, i);
				enemy = spinner;
			}
			else
			{
				TurnerEnemyEntity turner = ObjectPool.instance.GetObjectForType<TurnerEnemyEntity>();
				turner.transform.parent = transform.parent;
				turner.Init(transform.position, angle * Mathf.Deg2Rad, i, red);
				enemy = turner;
			}
			enemy.turnSpeed = turnSpeed * Mathf.Deg2Rad;
			enemy.reloadTime = reloadTime;
			enemy.PostInit();
		}
	}
}
