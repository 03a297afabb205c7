using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A panel's input context: while it is the topmost enabled one, the back key (Escape) runs its
/// onBack.
/// </summary>
public class InputContextComponent : MonoBehaviour
{
	[SerializeField] private UnityEvent onBack;

	public void Enable()
	{
		InputContextManager.Push(this);
	}

	public void Disable()
	{
		InputContextManager.Remove(this);
	}

	private void OnDestroy()
	{
		Disable();
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && InputContextManager.IsTop(this))
			onBack.Invoke();
	}
}
