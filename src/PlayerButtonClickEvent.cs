/// <summary>
/// Plain data object holding one public PlayerItem reference named Player.
/// </summary>
public class PlayerButtonClickEvent
{
    public PlayerItem Player;
}
