/// <summary>
/// Event payload with a single flag for the paused state.
/// </summary>
public class PauseGameEvent
{
    public bool paused;
}
