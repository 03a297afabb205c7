using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Extras for the button on the same object: while EnableKeyMapping is on, pressing its key
/// clicks the button.
/// </summary>
public class ButtonAddons : MonoBehaviour
{
	public KeyCode Key = KeyCode.None;
	public bool EnableKeyMapping = true;

	private void Update()
	{
		var button = GetComponent<Button>();
		if (EnableKeyMapping && Input.GetKeyDown(Key) && button.IsInteractable())
			button.onClick.Invoke();
	}
}
