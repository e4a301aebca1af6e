/// <summary>
/// The colour of a shot, numbered as Constants.GetColorString numbers colours; PowerUp is the
/// boosted shot.
/// </summary>
public enum ProjectileColor
{
	None = 0,
	Red = 1,
	Blue = 2,
	Green = 3,
	PowerUp = 4,
}
