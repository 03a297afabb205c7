/// <summary>
/// Empty event; GameBeatDetector restarts its microphone when this is raised.
/// </summary>
public class ResetGameEvent
{
}
