/*
 * A lazily created single registry that holds distinct updatables and applies each one when
 * flushed, then empties itself.
 */
using System.Collections.Generic;

internal sealed class CallbackRegistry
{
	private List<IUpdatable> items;

	private static CallbackRegistry instance;

	private CallbackRegistry()
	{
		items = new List<IUpdatable>();
	}

	
	public static CallbackRegistry GetInstance()
	{
		if (instance == null)
		{
			instance = new CallbackRegistry();
		}
		return instance;
	}

	
	public void Register(IUpdatable item)
	{
		// Registering the same item twice before a flush still applies it only once.
		if (!items.Contains(item))
		{
			items.Add(item);
		}
	}

	public void FlushAll()
	{
		foreach (IUpdatable item in items)
		{
			item.Apply();
		}
		items.Clear();
	}
}
