/*
 * A figure slot acting as a button. Locking shows the lock and shadow, disables the button and
 * hides the figures.
 */
using UnityEngine;
using UnityEngine.UI;

public class LibraryFigureSlotButton : LibraryFigureSlot
{
	public Image Lock;

	public Image Shadow;

	public Button Button;

	private bool _isLocked;

	public bool IsLocked
	{
		get
		{
			return _isLocked;
		}
		set
		{
			_isLocked = value;
			Lock.enabled = _isLocked;
			Shadow.enabled = _isLocked;
			Button.interactable = !_isLocked;
			FiguresParent.gameObject.SetActive(!_isLocked);
		}
	}

	public override bool SetFigure(BeatSequenceType sequenceType, FigurizerOptions figurizerOptions, bool isLocked, SpriteMaskInteraction maskInteraction, int sortingLayer)
	{
		// The lock state is applied on every call, even when the figures are not rebuilt.
		// CreateNewNote restores the parent's active state, so locked figures stay hidden.
		IsLocked = isLocked;
		if (SequenceType != sequenceType || IsShowingFaces != figurizerOptions.useAnimatedNotes)
		{
			SequenceType = sequenceType;
			IsShowingFaces = figurizerOptions.useAnimatedNotes;
			DestroyCurrentNote();
			CreateNewNote(sequenceType, figurizerOptions, maskInteraction, sortingLayer);
			return true;
		}
		return false;
	}
}
