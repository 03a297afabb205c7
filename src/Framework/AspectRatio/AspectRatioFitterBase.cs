using UnityEngine;

/// <summary>
/// Fits something to the screen's aspect ratio (width / height): Setup runs once, then
/// ProcessAspectRatio runs at start and again whenever the screen's size changes.
/// </summary>
public abstract class AspectRatioFitterBase : MonoBehaviour
{
	protected abstract void Setup();

	protected abstract void ProcessAspectRatio(float aspectRatio);

	private void Start()
	{
		Setup();
		OnScreenSizeChanged(null);
		ScreenManager.ScreenSizeChanged += OnScreenSizeChanged;
	}

	private void OnDestroy()
	{
		ScreenManager.ScreenSizeChanged -= OnScreenSizeChanged;
	}

	private void OnScreenSizeChanged(ScreenManager.ScreenSizeChangeEventArgs args)
	{
		ProcessAspectRatio(Screen.width / (float)Screen.height);
	}
}
