/// <summary>
/// Flags the game raises for its effects, named after their use.
/// </summary>
public static class Global
{
	public enum Flags
	{
		TempleEffectInit = Constants.FLAG_SCREEN_WHITEOUT,
		TempleEffectTriggerFadeIn = Constants.FLAG_SCREEN_WHITEOUT_LONG,
		TempleIsActive = Constants.FLAG_TEMPLE_EFFECT_START,
		TempleEffectDone = Constants.FLAG_TEMPLE_EFFECT_DONE,
		TempleEffectNotify = Constants.FLAG_TEMPLE_EFFECT_NOTIFY,
	}
}
