/*
 * Sets only the alpha of a UI graphic's or sprite renderer's colour.
 */
using UnityEngine;
using UnityEngine.UI;

public static class GraphicExtensions
{
	public static void SetAlpha(this Graphic graphic, float alpha)
	{
		// Color is a struct: change a copy, then assign it back.
		var color = graphic.color;
		color.a = alpha;
		graphic.color = color;
	}

	public static void SetAlpha(this SpriteRenderer renderer, float alpha)
	{
		var color = renderer.color;
		color.a = alpha;
		renderer.color = color;
	}
}
