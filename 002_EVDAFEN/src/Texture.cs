/// <summary>
/// The look an entity's "texture" parameter picks: the normal sprites or their silhouettes (the
/// "_shadow" sprites). Being in the global namespace, this name hides UnityEngine.Texture in
/// files that do not qualify it.
/// </summary>
public enum Texture
{
	NORMAL = 0,
	SILHOUETTE = 1,
}
