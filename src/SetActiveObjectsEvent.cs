/// <summary>
/// Event payload carrying a single flag for the active state.
/// </summary>
public class SetActiveObjectsEvent 
{
    public bool Active;
}
