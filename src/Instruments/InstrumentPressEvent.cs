/// <summary>
/// The instrument was pressed; IsArtificial marks a press that the game made (a detected beat)
/// rather than the player.
/// </summary>
public class InstrumentPressEvent
{
	public bool IsArtificial;
}
