/*
 * Forwards EndEvent calls to responsibleManager.AnimationEnd, passing the Animator found on the
 * same GameObject.
 */
using UnityEngine;

public class RandomAnimatorEventHelper : MonoBehaviour
{
	public AnimationManager responsibleManager;
	
	public void EndEvent()
	{
		Animator animator = GetComponent<Animator>();
		responsibleManager.AnimationEnd(animator);
	}
}
