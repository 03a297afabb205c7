using UnityEngine;

namespace Draravik.Base
{
	/// <summary>
	/// Fits its camera's orthographic size to the screen: on a screen narrower than
	/// minAspectRatioUpperBound the size grows, so that the width seen at that ratio stays in view;
	/// on a wider one the size set in the scene stays.
	/// </summary>
	public class AspectRatioFitterByOrthographicSize : AspectRatioFitterBase
	{
		[SerializeField] protected float minAspectRatioUpperBound = 16f / 9f;

		private Camera fittedCamera;
		private float sceneOrthographicSize;

		protected override void Setup()
		{
			fittedCamera = GetComponent<Camera>();
			sceneOrthographicSize = fittedCamera.orthographicSize;
		}

		protected override void ProcessAspectRatio(float aspectRatio)
		{
			fittedCamera.orthographicSize = aspectRatio < minAspectRatioUpperBound
				? sceneOrthographicSize * minAspectRatioUpperBound / aspectRatio
				: sceneOrthographicSize;
		}
	}
}
