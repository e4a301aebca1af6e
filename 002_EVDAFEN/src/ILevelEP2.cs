/// <summary>
/// A level being loaded, as its parts are created.
/// </summary>
public interface ILevelEP2
{
}
