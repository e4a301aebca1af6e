/// <summary>
/// Work that its owner updates once per frame.
/// </summary>
public abstract class Task
{
	public abstract void Update();
}
