/// <summary>
/// The instrument was released; IsArtificial as in InstrumentPressEvent.
/// </summary>
public class InstrumentReleaseEvent
{
	public bool IsArtificial;
}
