using System;
using System.Collections.Generic;

/// <summary>
/// Objects handed out and taken back. Take reuses a recycled object, or makes a new one with the
/// factory when none is left.
/// </summary>
public interface IPool<T>
{
	T Take();
	void Recycle(T pObject);
}

public class Pool<T> : IPool<T>
{
	private Func<T> _factory;
	private Stack<T> _available = new Stack<T>();

	public Pool(Func<T> pFactory) : this(pFactory, 0, true)
	{
	}

	/// <summary>
	/// Makes pCount objects up front; with useFactory off, Take gives default(T) once they run out.
	/// </summary>
	public Pool(Func<T> pFactory, int pCount, bool useFactory)
	{
		_factory = useFactory ? pFactory : null;
		for (int i = 0; i < pCount; i++)
		{
			_available.Push(pFactory());
		}
	}

	public T Take()
	{
		if (_available.Count > 0)
		{
			return _available.Pop();
		}
		return _factory != null ? _factory() : default(T);
	}

	public void Recycle(T pObject)
	{
		if (!_available.Contains(pObject))
		{
			_available.Push(pObject);
		}
	}
}
