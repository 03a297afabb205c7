using System;
using System.Collections.Generic;

/// <summary>
/// The game's event bus: listeners register by payload type, and Raise calls every listener of
/// that type at once, in the order they were added.
/// </summary>
public static class Events
{
	static readonly Dictionary<Type, Delegate> listeners = new Dictionary<Type, Delegate>();

	public static void AddListener<T>(Action<T> listener)
	{
		listeners.TryGetValue(typeof(T), out var current);
		listeners[typeof(T)] = Delegate.Combine(current, listener);
	}

	public static void RemoveListener<T>(Action<T> listener)
	{
		if (listeners.TryGetValue(typeof(T), out var current))
			listeners[typeof(T)] = Delegate.Remove(current, listener);
	}

	public static void Raise<T>(T ev)
	{
		if (listeners.TryGetValue(typeof(T), out var current))
			(current as Action<T>)?.Invoke(ev);
	}

	/// <summary>
	/// Listeners added through the pack are removed when the owner's object is destroyed.
	/// </summary>
	public static ListenersPack AddListenersPack(UnityEngine.Component owner)
	{
		return owner.gameObject.AddComponent<ListenersPack>();
	}
}
