/// <summary>
/// The kinds of collision shape a tile can hold.
/// </summary>
public enum TypeCollisionInfoType
{
	none,
	boxWall,
	circleWall,
	death,
	abyss,
	outOfWorld,
	water,
	redEnergySource,
	greenEnergySource,
	blueEnergySource,
}
