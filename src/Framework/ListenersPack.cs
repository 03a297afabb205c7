using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of Events listeners that lives on its owner's object and removes them all when that object
/// is destroyed.
/// </summary>
public class ListenersPack : MonoBehaviour
{
	readonly List<Action> removers = new List<Action>();

	public ListenersPack AddListener<T>(Action<T> listener)
	{
		Events.AddListener(listener);
		removers.Add(() => Events.RemoveListener(listener));
		return this;
	}

	void OnDestroy()
	{
		foreach (var remove in removers)
			remove();
		removers.Clear();
	}
}
