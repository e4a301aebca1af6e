/*
 * Ticks the host's state machine each frame unless the host is pooled or frozen.
 */
using UnityEngine;

public class StateMachineBehaviour:MonoBehaviour
{
	public Enemy Host;

	void Update ()
	{
		if (!this.Host.IsPooled && !this.Host.IsFrozen)
			this.Host.state.UpdateWithDt(Time.deltaTime);
	}
}
