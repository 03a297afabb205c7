/*
 * Quits the application; in the editor, Unity ignores this call.
 */
using UnityEngine;

public static class UnityUtils
{
	public static void ExitApplication()
	{
		Application.Quit();
	}
}
