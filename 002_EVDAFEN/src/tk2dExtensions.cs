/// <summary>
/// Collects sprite ids for spriteName with suffixes 0 to numberOfFrames−1, for example run0, run1
/// and run2.
/// </summary>
static public class tk2dExtensions
{
	static public int[] GetFrameIds(this tk2dBaseSprite sprite, string spriteName, int numberOfFrames)
	{
		int[] ids = new int[numberOfFrames];
		
		for(int i = 0; i < numberOfFrames; i++)
		{
			ids[i] = sprite.GetSpriteIdByName(spriteName + i);
		}

		return ids;
	}
}
