using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Extras for the button on the same object: while EnableKeyMapping is on, its key presses the
/// button as a pointer would (down with the key, up and click on release), so a held key holds it.
/// </summary>
public class ButtonAddons : MonoBehaviour
{
	public KeyCode Key = KeyCode.None;
	public bool EnableKeyMapping = true;

	private void Update()
	{
		if (!EnableKeyMapping || !GetComponent<Button>().IsInteractable())
			return;

		var pointer = new PointerEventData(EventSystem.current);
		if (Input.GetKeyDown(Key))
			ExecuteEvents.Execute(gameObject, pointer, ExecuteEvents.pointerDownHandler);
		if (Input.GetKeyUp(Key))
		{
			ExecuteEvents.Execute(gameObject, pointer, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.Execute(gameObject, pointer, ExecuteEvents.pointerClickHandler);
		}
	}
}
