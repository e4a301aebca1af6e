using System;

/// <summary>
/// Calls back once, when its flag has been triggered count times (a count of 0 or less counts as
/// 1).
/// </summary>
public class FlagCondition : IDisposable
{
	public event Action Callback;

	private int _flag;
	private int _count;
	private bool _met;

	public FlagCondition(int pFlag, int pCount)
	{
		_flag = pFlag;
		_count = Math.Max(pCount, 1);
		World.GetTrigger(_flag).Changed += OnChanged;
	}

	private void OnChanged(int pValue)
	{
		if (_met || pValue < _count)
		{
			return;
		}
		_met = true;
		if (Callback != null)
		{
			Callback();
		}
	}

	public void Dispose()
	{
		World.GetTrigger(_flag).Changed -= OnChanged;
	}
}

/// <summary>
/// Calls back every time its flag is triggered.
/// </summary>
public class FlagConditionChanged : IDisposable
{
	public event Action Callback;

	private int _flag;

	public FlagConditionChanged(int pFlag)
	{
		_flag = pFlag;
		World.GetTrigger(_flag).Changed += OnChanged;
	}

	private void OnChanged(int pValue)
	{
		if (Callback != null)
		{
			Callback();
		}
	}

	public void Dispose()
	{
		World.GetTrigger(_flag).Changed -= OnChanged;
	}
}
