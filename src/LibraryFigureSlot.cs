/*
 * Displays the figures of one sequence type under FiguresParent. SetFigure destroys and rebuilds
 * them only when the sequence type or the face setting changes, and returns true only when it
 * rebuilt. Creation writes FiguresParent into the passed options, then applies one sorting layer
 * and mask interaction to every sprite created.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LibraryFigureSlot : MonoBehaviour
{
	public Transform FiguresParent;

	protected readonly List<LastingEventObject> figures = new List<LastingEventObject>();

	public IReadOnlyList<LastingEventObject> EventObjects => figures;

	public BeatSequenceType SequenceType { get; protected set; } = BeatSequenceType.None;

	public bool IsShowingFaces { get; protected set; }

	public virtual bool SetFigure(BeatSequenceType sequenceType, FigurizerOptions figurizerOptions, bool isLocked, SpriteMaskInteraction maskInteraction, int sortingLayer)
	{
		// isLocked is ignored here. Calling again with the same type and face setting keeps the
		// existing figures and returns false.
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

	public void RefreshAnimators()
	{
		FigureCreator.RefreshAnimators(figures);
	}

	protected void DestroyCurrentNote()
	{
		if (figures != null && figures.Count > 0)
		{
			FigureCreator.DestroyAll(figures);
			figures.Clear();
		}
	}

	protected void CreateNewNote(BeatSequenceType sequenceType, FigurizerOptions figurizerOptions, SpriteMaskInteraction maskInteraction, int sortingLayer)
	{
		// None and UNKNOWN create no figures, leaving the slot empty.
		if (sequenceType != BeatSequenceType.None && sequenceType != BeatSequenceType.UNKNOWN)
		{
			// FiguresParent is switched on for creation and then put back to its previous state,
			// so a hidden parent stays hidden.
			bool wasActive = FiguresParent.gameObject.activeSelf;
			FiguresParent.gameObject.SetActive(true);
			// This writes into the caller's options object, so the parent set by the last slot
			// stays on it.
			figurizerOptions.parent = FiguresParent;
			FigureCreator.Create(figures, sequenceType.GetLastingEvents(), figurizerOptions);
			FiguresParent.gameObject.SetActive(wasActive);
			SetLayerAndMaskInteraction(maskInteraction, sortingLayer);
		}
	}

	protected void SetLayerAndMaskInteraction(SpriteMaskInteraction maskInteraction, int sortingLayer)
	{
		// Walks every descendant, not just direct children, and skips those without a
		// SpriteRenderer.
		foreach (Transform child in FiguresParent.IterateChildrenRecursively())
		{
			SpriteRenderer spriteRenderer = child.GetComponent<SpriteRenderer>();
			if (spriteRenderer != null)
			{
				spriteRenderer.sortingLayerID = sortingLayer;
				spriteRenderer.maskInteraction = maskInteraction;
			}
		}
	}
}
