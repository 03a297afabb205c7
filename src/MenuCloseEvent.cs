using UnityEngine;

/// <summary>
/// Event payload raised by a main-menu panel that asks to be closed.
/// </summary>
public class MenuCloseEvent
{
	public GameObject Menu;
}
