/*
 * One timeline entry: the callback and the inclusive time range that Timeline.Update tests.
 */
#region Using Statements
using System;
#endregion

public class TimelineNode
{
	public Action<float> Method;
	public float StartTime;
	public float EndTime;
	
	public TimelineNode (float start, float e, Action<float> s)
	{
		this.StartTime = start;
		this.EndTime = e;
		this.Method = s;
	}
}
