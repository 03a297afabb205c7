using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A slot button that shows the rest equivalent of its sequence type instead of the sequence
/// itself.
/// </summary>
public class LibraryFigureSlotRestButton : LibraryFigureSlot
{
	[SerializeField]
	public Button Button;

	public BeatSequenceType RestEquivalent { get; protected set; } = BeatSequenceType.None;

	public override bool SetFigure(BeatSequenceType sequenceType, FigurizerOptions figurizerOptions, bool isLocked, SpriteMaskInteraction maskInteraction, int sortingLayer)
	{
		if (SequenceType != sequenceType || IsShowingFaces != figurizerOptions.useAnimatedNotes)
		{
			SequenceType = sequenceType;
			IsShowingFaces = figurizerOptions.useAnimatedNotes;
			// A locked slot gets UNKNOWN, which creates no figures. A change in lock state alone
			// does not pass the check above and triggers no rebuild.
			RestEquivalent = (isLocked ? BeatSequenceType.UNKNOWN : sequenceType.GetRestEquivalentSequence());
			DestroyCurrentNote();
			CreateNewNote(RestEquivalent, figurizerOptions, maskInteraction, sortingLayer);
			return true;
		}
		return false;
	}
}
