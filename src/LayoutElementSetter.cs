/*
 * Makes the sibling LayoutElement square by copying a RectTransform's sizeDelta height into both
 * its preferred width and its preferred height.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class LayoutElementSetter : MonoBehaviour
{
	[HideInInspector]
	private LayoutElement _layoutElement;
	/// <summary>
	/// Caches the GetComponent lookup on first use, and RequireComponent keeps a LayoutElement on
	/// this object.
	/// </summary>
	private LayoutElement LayoutElement
	{
		get
		{
			if (_layoutElement == null)
			{
				_layoutElement = GetComponent<LayoutElement>();
			}
			return _layoutElement;
		}
	}

	public void SetFromRectTransformHeight(RectTransform rectTransform)
	{
		float height = rectTransform.sizeDelta.y;

		if (LayoutElement.preferredWidth != height)
		{
			LayoutElement.preferredWidth = height;
		}

		if (LayoutElement.preferredHeight != height)
		{
			LayoutElement.preferredHeight = height;
		}
	}
}
