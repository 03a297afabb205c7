using System;
using UnityEngine;

/// <summary>
/// Raises ScreenSizeChanged when the screen's size changes (a resize, or a switch to or from
/// fullscreen). It lives on the "[Application]" object, which stays across scenes.
/// </summary>
public class ScreenManager : MonoBehaviour
{
	public class ScreenSizeChangeEventArgs
	{
	}

	public static event Action<ScreenSizeChangeEventArgs> ScreenSizeChanged;

	private int width;
	private int height;

	private void Awake()
	{
		width = Screen.width;
		height = Screen.height;
	}

	private void Update()
	{
		if (Screen.width == width && Screen.height == height)
			return;

		width = Screen.width;
		height = Screen.height;
		ScreenSizeChanged?.Invoke(new ScreenSizeChangeEventArgs());
	}
}
