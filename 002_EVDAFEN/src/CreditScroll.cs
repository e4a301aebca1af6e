using UnityEngine;

/// <summary>
/// Credit scroll.
/// </summary>
public class CreditScroll : MonoBehaviour 
{
	/// <summary>
	/// The following object.
	/// </summary>
	public Transform Follower;

	/// <summary>
	/// The speed.
	/// </summary>
	public float Speed = -60;

	/// <summary>
	/// The wrap position.
	/// </summary>
	public float WrapPosition = -512;

	/// <summary>
	/// The height of the sprites.
	/// </summary>
	public float Height = 512;

	void Update () 
	{
		this.transform.position += new Vector3(0, Time.deltaTime*Speed, 0);

		// On passing WrapPosition it jumps up by Height, so with the Follower one Height above,
		// two sprites tile endlessly. With the defaults it falls 60 units a second and jumps from
		// -512 to 0.
		if(transform.position.y <= WrapPosition)
		{
			transform.position = transform.position + new Vector3(0, Height);
		}

		Follower.position = transform.position + new Vector3(0, Height);
	}
}
