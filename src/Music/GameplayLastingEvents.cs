/// <summary>
/// The measures that an exercise plays, one after another. After Reset it stands before the first
/// measure, so the first AdvanceToNextMeasure gives measure 0.
/// </summary>
public abstract class GameplayLastingEvents
{
	private int currentMeasureIndex = -1;

	public abstract float GetStartingBpm();

	public abstract int GetStartingBeatsPerMeasure();

	public abstract bool IsAtLastMeasure();

	protected abstract Measure GetMeasure(int index);

	public virtual void Reset()
	{
		currentMeasureIndex = -1;
	}

	public Measure AdvanceToNextMeasure()
	{
		currentMeasureIndex++;
		return GetCurrentMeasure();
	}

	public Measure GetCurrentMeasure()
	{
		return GetMeasure(currentMeasureIndex);
	}

	public int GetCurrentMeasureIndex()
	{
		return currentMeasureIndex;
	}
}
