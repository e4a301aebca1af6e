/// <summary>
/// Makes its collider a trigger on Awake, if there is one.
/// </summary>
public class MurtyArmAttachment : Entity
{
	protected override void Awake ()
	{
		base.Awake ();
		if (collider != null)
		{
			collider.isTrigger = true;
		}
	}
}
