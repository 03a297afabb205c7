/*
 * Raises a serializable UnityEvent carrying this RectTransform whenever its dimensions change, in
 * edit mode as well as play mode.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// A concrete non-generic subclass, so the event can be serialized and wired up in the inspector.
/// </summary>
[Serializable]
public class UnityEventRectTransform : UnityEvent<RectTransform>
{
}

[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public class RectTransformDimensionsChangedEvent : UIBehaviour
{
	public UnityEventRectTransform OnRectTransformDimensionsChanged;

	protected override void OnRectTransformDimensionsChange()
	{
		OnRectTransformDimensionsChanged?.Invoke((RectTransform)transform);
	}
}
