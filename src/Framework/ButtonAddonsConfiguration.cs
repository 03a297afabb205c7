using System;

/// <summary>
/// Settings that the button add-ons read: the volume of their click sounds.
/// </summary>
public static class ButtonAddonsConfiguration
{
	public static Func<float> GetSoundsVolume = () => 1f;
}
