/*
 * Keeps timed callbacks; Update calls each node whose inclusive start-to-end range contains the
 * time, passing progress from 0 to 1.
 */
#region Using Statements
using System;
using System.Collections.Generic;
#endregion

public class Timeline
{
	private List<TimelineNode> timeline;
		
	public Timeline ()
	{
		this.timeline = new List<TimelineNode>();
	}
	
	public void AddEndMethod(float startTime, float endTime, Action<float> s)
	{
		this.timeline.Add(new TimelineNode(startTime, endTime, s));
	}
	
	public void Update(float time)
	{
		foreach(TimelineNode node in this.timeline)
		{
			if (time >= node.StartTime && time <= node.EndTime)
			{
				// Start 2, end 4 and time 3 give 0.5; equal start and end give 0/0, which is NaN
				// in float.
				float actualTime = (time - node.StartTime)/(node.EndTime-node.StartTime);
				
				// Invoke
				node.Method(actualTime);
			}
		
		}
	}
}
