/*
 * Wraps a PoolManager of Components that uses Unity's Instantiate. Pooled objects are deactivated
 * and moved under poolParent when they are created for a pool or returned to it. Taking an object
 * out does nothing by default, so callers activate it themselves. Cleanup drops entries whose
 * Unity object has been destroyed.
 */
using System;
using UnityEngine;

public class FigurePools : MonoBehaviour
{
	[SerializeField]
	private Transform poolParent;
	/// <summary>
	/// Pools are keyed by prefab, and 7 is only the initial dictionary capacity.
	/// </summary>
	private readonly PoolManager<Component> poolManager = new PoolManager<Component>(UnityEngine.Object.Instantiate, 7);
	
	private readonly WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

	public void InitializePool <T> (T original, int num) where T : Component
	{
		poolManager.InitializePool(original, num, OnAddToPool);
	}

	public void AddToPool<T> (T obj, Action<Component> onAddToPool = null) where T : Component
	{
		poolManager.AddToPool(obj, onAddToPool ?? OnAddToPool);
	}

	public T GetFromPool <T> (T original, Action<Component> onGetFromPool = null) where T : Component
	{
		return poolManager.GetFromPool<T>(original, onGetFromPool ?? OnGetFromPool);
	}

	public void Cleanup() {
		int cleanedCount = poolManager.Cleanup(ShouldCleanup);
		Debug.Log("Cleaned "+cleanedCount+" objects");
	}
	
	private bool ShouldCleanup(Component component) {
		// Unity's overloaded == makes a destroyed component compare equal to null, so destroyed
		// entries are caught here.
		return component == null || component.gameObject == null;
	}

	private void OnAddToPool (Component component) {
		component.gameObject.SetActive(false);
		component.transform.parent = poolParent;
	}

	private void OnGetFromPool (Component component) {
	}

}
