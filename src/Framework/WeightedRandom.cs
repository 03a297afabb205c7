using System;
using System.Collections.Generic;

/// <summary>
/// Picks one item of a list with a chance proportional to its weight.
/// </summary>
public static class WeightedRandom
{
	/// <summary>
	/// An empty list, or one whose weights add up to nothing, gives default(T).
	/// </summary>
	public static T Choose<T>(List<T> items, Func<T, float> weight)
	{
		float total = 0f;
		foreach (var item in items)
			total += weight(item);
		if (total <= 0f)
			return default(T);

		float chosen = UnityEngine.Random.value * total;
		foreach (var item in items)
		{
			chosen -= weight(item);
			if (chosen < 0f)
				return item;
		}
		return items.FindLast(item => weight(item) > 0f);
	}
}
