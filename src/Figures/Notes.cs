/// <summary>
/// Pitch names for drawn melody notes: a semitone (0 is C) gives its tone (0 is C, 6 is B), an
/// accidental taking the tone below it (C# is drawn on C).
/// </summary>
public static class Notes
{
	private static readonly int[] tones = { 0, 0, 1, 1, 2, 3, 3, 4, 4, 5, 5, 6 };
	private static readonly string[] names = { "C", "D", "E", "F", "G", "A", "B" };

	public static bool IsAccidental(int semitone)
	{
		int tone = tones[semitone % 12];
		return semitone % 12 > 0 && tones[semitone % 12 - 1] == tone;
	}

	public static int SemitoneToTone(int semitone)
	{
		return tones[semitone];
	}

	public static string Name(int tone)
	{
		return names[tone];
	}
}
