/// <summary>
/// How a finished level went; World fills it and the result screens read it.
/// </summary>
public struct LevelCompleteResult
{
	public int LevelNum;
	public float CompletionTime;
	public int OrbsOnLevel;
	public int OrbsCollected;
	public int PlayerLivesLost;
	public int PlayerLostShields;
	public bool Expert;
	public StarValue Star;
}

/// <summary>
/// In order of merit; a level's stored star is the value plus one, so 3 is gold.
/// </summary>
public enum StarValue
{
	Unset = -1,
	Bronze = 0,
	Silver = 1,
	Gold = 2,
}

/// <summary>
/// One row of a local leaderboard.
/// </summary>
public struct LeaderboardEntryVO
{
	public string name;
	public float time;
	public int star;
	public bool expert;
	public System.DateTime date;
}
