using UnityEngine;

public static class TransformExtensions
{
	public static void DestroyAllChildren(this Transform transform)
	{
		foreach (Transform child in transform)
			Object.Destroy(child.gameObject);
	}

	public static void SetLocalPositionY(this Transform transform, float y)
	{
		var position = transform.localPosition;
		position.y = y;
		transform.localPosition = position;
	}
}
