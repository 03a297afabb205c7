/*
 * Maps each key to a multicast handler. Register combines a new handler onto the key's delegate.
 * Deregister removes one occurrence, and once the last handler is gone the key stays mapped to
 * null.
 */
using System;
using System.Collections.Generic;

public class EventDictionary<K, A> : Dictionary<K, Action<A>>
{
	public void Register(K key, Action<A> handler)
	{
		if (ContainsKey(key))
		{
			base[key] = (Action<A>)Delegate.Combine(base[key], handler);
		}
		else
		{
			base[key] = handler;
		}
	}

	public void Deregister(K key, Action<A> handler)
	{
		if (ContainsKey(key))
		{
			base[key] = (Action<A>)Delegate.Remove(base[key], handler);
		}
	}
}
