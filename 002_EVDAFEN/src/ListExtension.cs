using System.Collections.Generic;
using UnityEngine;
using System;

public static class ListExtension
{
	/// <summary>
	/// List.Remove takes out only the first match, so duplicates in the list stay unless exclude
	/// repeats them too.
	/// </summary>
	public static void Exclude<T>(this List<T> list, List<T> exclude)
	{
		foreach (T item in exclude)
		{
			list.Remove(item);
		}
	}

	/// <summary>
	/// Signal is passed by value, so += and -= change only this method's copy. The caller's
	/// delegate never gets the handler.
	/// </summary>
	public static void Once(this Action Signal, Action Callback)
	{
		Action handler = null;
		handler = delegate
		{
			Signal -= handler;
			Callback();
		};
		Signal += handler;
	}
}
