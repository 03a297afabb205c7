/*
 * Generic object pool keyed by the original that each copy came from. pools maps each original to
 * its idle copies, and active maps each handed-out copy back to its original, which is how
 * AddToPool knows where to return it. GetFromPool reuses the most recently returned copy or
 * instantiates a new one. Cleanup removes every entry that a predicate rejects.
 */
using System;
using System.Collections.Generic;

public class PoolManager<T>
{
	private readonly Dictionary<T, List<T>> pools;
	private readonly Dictionary<T, T> active;

	private readonly Func<T, T> instantiate;

	/// <summary>
	/// capacity only presizes the pools dictionary; zero or a negative value uses the default size.
	/// </summary>
	public PoolManager(Func<T, T> instantiate, int capacity = -1) {
		this.instantiate = instantiate;
		if (capacity > 0) {
			pools = new Dictionary<T, List<T>>(capacity);
		} else {
			pools = new Dictionary<T, List<T>>();
		}
		active = new Dictionary<T, T>();
	}

	/// <summary>
	/// Adds num new copies even when the pool already holds some, so a second call doubles the
	/// count.
	/// </summary>
	public void InitializePool (T original, int num, Action<T> onAdd = null) {
		List<T> pool;
		if (!pools.TryGetValue(original, out pool)) {
			pools[original] = pool = new List<T>(num);
		}
		if (pool.Capacity < num) {
			pool.Capacity = num;
		}
		for (int i = 0; i < num; i++) {
			T copy = instantiate(original);
			pool.Add(copy);
			if (onAdd != null) {
				onAdd(copy);
			}
		}
	}

	public void AddToPool (T obj, Action<T> onAdd = null) {
		T original;
		// Objects missing from active, either never handed out or already returned, are ignored,
		// so a second return cannot add a duplicate pool entry.
		if (!active.TryGetValue(obj, out original)) {
			return;
		}
		active.Remove(obj);
		List<T> pool;
		if (!pools.TryGetValue(original, out pool)) {
			pools[original] = pool = new List<T>();
		}
		pool.Add(obj);
		if (onAdd != null) {
			onAdd(obj);
		}
	}

	public R GetFromPool <R> (R original, Action<T> onGet = null) where R : T {
		T obj;
		List<T> pool;
		if (pools.TryGetValue(original, out pool) && pool.Count > 0) {
			// Taking from the end makes the removal cheap and reuses the most recently returned
			// copy.
			obj = pool[pool.Count - 1];
			pool.RemoveAt(pool.Count - 1);
		} else {
			obj = instantiate(original);
		}
		// Recorded so that AddToPool can later find the right pool.
		active[obj] = original;
		if (onGet != null) {
			onGet(obj);
		}
		return (R)obj;
	}

	public int Cleanup (Func<T, bool> shouldClean) {
		int removedCount = 0;
		foreach (var pool in pools.Values) {
			removedCount += pool.RemoveAll(obj => shouldClean(obj));
		}
		// Keys are copied first because entries are removed during the loop.
		foreach (var obj in new List<T>(active.Keys)) {
			// An active copy is also dropped when its original is rejected, for example when the
			// prefab itself was destroyed.
			if (shouldClean(obj) || shouldClean(active[obj])) {
				active.Remove(obj);
				removedCount++;
			}
		}
		return removedCount;
	}
}
