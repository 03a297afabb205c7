/*
 * Moves this transform to a RectTransform's position and scales it to the rect's size.
 */
using UnityEngine;

public class TransformCopyRectTransform : MonoBehaviour
{
	public void Copy(RectTransform rt)
	{
		transform.position = rt.position;
		transform.localScale = rt.rect.size;
	}
}
