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
	}
}
