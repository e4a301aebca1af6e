/*
 * Forwards each Trigger value to the Changed subscribers; with no subscribers, Trigger does
 * nothing.
 */
using System;
public class FlagSignal
{
	public event Action<int> Changed;

	public void Trigger(int pValue)
	{
		if(Changed != null)
		{
			Changed(pValue);
		}
	}
}
