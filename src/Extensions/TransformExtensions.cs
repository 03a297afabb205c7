using System.Collections.Generic;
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

	public static void SetLocalPositionZ(this Transform transform, float z)
	{
		var position = transform.localPosition;
		position.z = z;
		transform.localPosition = position;
	}

	public static void AddToLocalPositionY(this Transform transform, float y)
	{
		transform.SetLocalPositionY(transform.localPosition.y + y);
	}

	/// <summary>
	/// Sets x in world space.
	/// </summary>
	public static void SetPositionX(this Transform transform, float x)
	{
		var position = transform.position;
		position.x = x;
		transform.position = position;
	}

	public static void AddToLocalScaleY(this Transform transform, float y)
	{
		var scale = transform.localScale;
		scale.y += y;
		transform.localScale = scale;
	}

	/// <summary>
	/// Moves the object along x in world space.
	/// </summary>
	public static void AddToPositionX(this Transform transform, float x)
	{
		var position = transform.position;
		position.x += x;
		transform.position = position;
	}

	/// <summary>
	/// Sets the x scale and scales y and z by the same factor, so the object keeps its proportions.
	/// </summary>
	public static void SetLocalScaleXAndKeepAspect(this Transform transform, float x)
	{
		transform.localScale *= x / transform.localScale.x;
	}

	/// <summary>
	/// Every object under this one, at any depth, each before its own children.
	/// </summary>
	public static IEnumerable<Transform> IterateChildrenRecursively(this Transform transform)
	{
		foreach (Transform child in transform)
		{
			yield return child;
			foreach (var descendant in child.IterateChildrenRecursively())
				yield return descendant;
		}
	}

	public static void SetLayerRecursively(this Transform transform, int layer)
	{
		transform.gameObject.layer = layer;
		foreach (var descendant in transform.IterateChildrenRecursively())
			descendant.gameObject.layer = layer;
	}
}
