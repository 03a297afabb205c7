using System.Collections.Generic;

public static class ListExtensions
{
	public static T Last<T>(this List<T> list)
	{
		return list[list.Count - 1];
	}

	public static void Swap<T>(this IList<T> list, int first, int second)
	{
		var item = list[first];
		list[first] = list[second];
		list[second] = item;
	}

	/// <summary>
	/// Fisher-Yates with the game's random numbers, so a seeded run shuffles the same way.
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		for (var i = list.Count - 1; i > 0; i--)
		{
			list.Swap(i, UnityEngine.Random.Range(0, i + 1));
		}
	}

	public static T ChooseRandom<T>(this IList<T> list)
	{
		return list[UnityEngine.Random.Range(0, list.Count)];
	}
}
