/*
 * Copies local transform values and SpriteRenderer settings from one hierarchy onto a matching
 * one. CopyRecursively walks both trees in step and applies the given copy actions, such as the
 * two copy methods here, to each pair of nodes.
 */
using System;

using UnityEngine;

public static class TransformUtils
{
    public static void CopyTransformLocal(Transform destination, Transform source)
    {
        destination.localPosition = source.localPosition;
        destination.localRotation = source.localRotation;
        destination.localScale = source.localScale;
    }

    public static void CopySpriteRenderer(Transform destinationTransform, Transform sourceTransform)
    {
        SpriteRenderer destination = destinationTransform.GetComponent<SpriteRenderer>();
        // If either side has no SpriteRenderer, nothing is copied.
        if (destination == null)
        {
            return;
        }

        SpriteRenderer source = sourceTransform.GetComponent<SpriteRenderer>();
        if (source == null)
        {
            return;
        }

        // Each property is assigned only when it differs, so matching values are left untouched.
        if (destination.enabled != source.enabled)
        {
            destination.enabled = source.enabled;
        }

        if (destination.sprite != source.sprite)
        {
            destination.sprite = source.sprite;
        }

        Color destinationColor = destination.color;
        Color sourceColor = source.color;
        // Colors are compared one channel at a time using exact float equality.
        if (destinationColor.r != sourceColor.r || destinationColor.g != sourceColor.g || destinationColor.b != sourceColor.b || destinationColor.a != sourceColor.a)
        {
            destination.color = source.color;
        }

        if (destination.sortingLayerID != source.sortingLayerID)
        {
            destination.sortingLayerID = source.sortingLayerID;
        }

        if (destination.maskInteraction != source.maskInteraction)
        {
            destination.maskInteraction = source.maskInteraction;
        }
    }

    public static void CopyRecursively(this Transform destination, Transform source, params Action<Transform, Transform>[] copyActions)
    {
        foreach (Action<Transform, Transform> action in copyActions)
        {
            action.Invoke(destination, source);
        }

        // Children are paired by index only when both nodes have the same child count. With 3
        // children against 2, the actions run on this pair, but nothing below it is copied.
        int length = destination.childCount;
        if (length != source.childCount)
        {
            return;
        }

        for (int i = 0; i < length; i++)
        {
            CopyRecursively(destination.GetChild(i), source.GetChild(i), copyActions);
        }
    }
}
