using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A panel's input context: while it is the topmost enabled one, the back key (Escape) runs its
/// onBack. It is enabled while its object is active (a dialog's context while the dialog is open),
/// and a panel's controller may enable and disable it as it shows and hides the panel.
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

	private void OnEnable()
	{
		Enable();
	}

	private void OnDisable()
	{
		Disable();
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
