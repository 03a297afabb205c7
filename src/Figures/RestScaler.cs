using UnityEngine;

/// <summary>
/// Sizes and places rest sprites, which are all drawn to one height: the flagged rests are shown
/// smaller, and whole and half rests as the small blocks they are, hanging from the fourth line and
/// sitting on the third.
/// </summary>
public static class RestScaler
{
	public static void ScaleRest(Transform body, BeatLengthType type)
	{
		body.localScale *= Scale(type.ClosestNonTupletType());
	}

	public static void PositionRest(Transform body, BeatLengthType type)
	{
		body.SetLocalPositionY(Height(type.ClosestNonTupletType()));
	}

	private static float Scale(BeatLengthType type)
	{
		if (type >= BeatLengthType.Half)
			return 0.5f;
		if (type == BeatLengthType.Quarter)
			return 1f;
		return 0.8f;
	}

	private static float Height(BeatLengthType type)
	{
		if (type >= BeatLengthType.Whole)
			return 0.25f;
		if (type == BeatLengthType.Half)
			return 0.1f;
		return 0f;
	}
}
