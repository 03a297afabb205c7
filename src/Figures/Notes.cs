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
		int pitchClass = semitone % 12;
		return pitchClass > 0 && tones[pitchClass - 1] == tones[pitchClass];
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
