using System.Collections;
using UnityEngine;

/// <summary>
/// A step of the start-up that brings an older install up to date; AppStartupBase runs each one
/// on its object, one after another, before the new version is recorded.
/// </summary>
public abstract class CompatibilityUpdater : MonoBehaviour
{
	public abstract IEnumerator ExecuteUpdate(int lastRunVersion);
}
