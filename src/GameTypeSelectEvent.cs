/// <summary>
/// Message object that carries the GameType for a selection.
/// </summary>
public class GameTypeSelectEvent {
    public GameType GameType;
}
