/*
 * Stops a coroutine and clears the caller's field; a null reference is left alone.
 */
using UnityEngine;

public static class MonoBehaviourExtensions
{
	public static void StopAndNullCoroutine(this MonoBehaviour behaviour, ref Coroutine coroutine)
	{
		if (coroutine != null)
		{
			behaviour.StopCoroutine(coroutine);
			coroutine = null;
		}
	}
}
