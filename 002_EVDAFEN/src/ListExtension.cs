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
	/// Signal is passed by reference, so the caller's delegate gets the handler. It can't take
	/// itself out of a ref parameter, so it stays attached and does nothing after its first call.
	/// </summary>
	public static void Once(ref Action Signal, Action Callback)
	{
		bool fired = false;
		Action handler = delegate
		{
			if (fired)
			{
				return;
			}
			fired = true;
			Callback();
		};
		Signal += handler;
	}
}
