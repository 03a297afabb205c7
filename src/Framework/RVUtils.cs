/*
 * Writes a whole number as a Roman numeral by repeatedly taking the largest listed value that
 * still fits.
 */
using System.Text;

public static class RVUtils
{
	static readonly int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
	static readonly string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

	public static string ConvertToRomanNumeral(int number)
	{
		var result = new StringBuilder();
		for (int i = 0; i < values.Length; i++)
		{
			// 1994 gives M, CM, XC, IV, which is MCMXCIV; zero or a negative number gives an empty
			// string.
			while (number >= values[i])
			{
				result.Append(numerals[i]);
				number -= values[i];
			}
		}
		return result.ToString();
	}
}
