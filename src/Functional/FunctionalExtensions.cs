/*
 * Simple sequence operations as extension methods: tests over items, lazy mapping and filtering, a
 * float sum and a copy into a list.
 */
using System;
using System.Collections.Generic;

namespace Functional
{
	/// <summary>
	/// The list operations the scripts use, written as functions over sequences.
	/// </summary>
	public static class FunctionalExtensions
	{
		public static bool Any<T>(this IEnumerable<T> items, Func<T, bool> predicate)
		{
			foreach (var item in items)
			{
				if (predicate(item))
					return true;
			}
			return false;
		}

		/// <summary>
		/// True on an empty sequence; stops at the first item that fails.
		/// </summary>
		public static bool All<T>(this IEnumerable<T> items, Func<T, bool> predicate)
		{
			foreach (var item in items)
			{
				if (!predicate(item))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Lazy: the function runs only as the result is enumerated, and again on each enumeration.
		/// </summary>
		public static IEnumerable<R> Map<T, R>(this IEnumerable<T> items, Func<T, R> function)
		{
			foreach (var item in items)
				yield return function(item);
		}

		public static IEnumerable<T> Filter<T>(this IEnumerable<T> items, Func<T, bool> predicate)
		{
			foreach (var item in items)
			{
				if (predicate(item))
					yield return item;
			}
		}

		public static float Sum<T>(this IEnumerable<T> items, Func<T, float> selector)
		{
			var sum = 0f;
			foreach (var item in items)
				sum += selector(item);
			return sum;
		}

		/// <summary>
		/// Enumerates the sequence once, so any lazy Map or Filter steps run here.
		/// </summary>
		public static List<T> ToList<T>(this IEnumerable<T> items)
		{
			return new List<T>(items);
		}
	}
}
