/// <summary>
/// A rhythm figure: one of the note and rest groups that the exercises are made of.
/// </summary>
public class BeatSequence
{
}
