/// <summary>
/// Raised to set the metronome back to the active profile's difficulty.
/// </summary>
public class ResetMetronomeDifficultyEvent
{
}
