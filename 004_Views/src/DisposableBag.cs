/*
 * Collects disposables and disposes them in the order added, skipping nulls. Track returns its
 * argument, so creation and registration fit in one expression.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public sealed class DisposableBag : IDisposable
{
	private List<IDisposable> items = new List<IDisposable>();

	public void TrackAll(IDisposable[] x)
	{
		items.AddRange(from d in x where d != null select d);
	}

	public T Track<T>(T x) where T : IDisposable
	{
		if (x != null)
		{
			items.Add(x);
		}
		return x;
	}

	public void Dispose()
	{
		for (int i = 0; i < items.Count; i++)
		{
			items[i].Dispose();
		}
		items = null;
	}
}
