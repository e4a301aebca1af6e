/// <summary>
/// A turret of the Starfighter mode's boss: an enemy with the health its "maxHealth" parameter
/// gives, which the Starfighter ramming it does not hurt. Its fight belongs to the Starfighter mode.
/// </summary>
public class ShooterBossTurret : Enemy
{
	protected override void Awake()
	{
		base.Awake();
		freezable = false;
	}
}
