/*
 * Shows rhythm figures on three pages (a grid, a details page and a tree) that slide in and out of
 * view within one dialog. Setup gives each page callbacks into this dialog. It opens on the grid,
 * or goes straight to the details page when sequence types to learn are passed in. Every
 * navigation callback goes through StartPageMove, so only one move and its tween run at a time.
 * All three pages share two option sets, one with note faces and one with static skinners, and the
 * faces toggle swaps between them.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class FigureLibraryDialog : Dialog
{
	[Header("Figure Library Dialog")]
	[SerializeField]
	private FigureLibraryGrid grid;

	[SerializeField]
	private FigureLibraryDetails details;

	[SerializeField]
	private FigureLibraryTree tree;

	/// <summary>
	/// Built once in Setup. Toggling swaps currentFigurizerOptions between these two instances and
	/// never builds new ones.
	/// </summary>
	private FigurizerOptions facesFigurizerOptions;

	private FigurizerOptions staticFigurizerOptions;

	private FigurizerOptions currentFigurizerOptions;

	private bool isLearningSequence;

	private Coroutine pageMove;

	private Sequence pageMoveSequence;

	/// <summary>
	/// Local positions while the grid is in view, with details and tree stacked behind it.
	/// GotoDetails shifts the tree left by HorizontalPageSpacing, from (100, -40) to (50, -40).
	/// </summary>
	private readonly Vector2 detailsStartPosition = new Vector2(50f, 40f);

	private readonly Vector2 treeStartPosition = new Vector2(100f, -40f);

	private readonly Vector2 pagesOffscreenPosition = new Vector2(-2250f, 0f);

	private const float HorizontalPageSpacing = 50f;

	public static FigureLibraryDialog Create(List<BeatSequenceType> sequenceTypesToLearn = null)
	{
		FigureLibraryDialog figureLibraryDialog = (FigureLibraryDialog)Dialog.Create("Dialogs/Figure Library Dialog", null, null, true, 1);
		figureLibraryDialog.Setup(sequenceTypesToLearn);
		return figureLibraryDialog;
	}

	protected override void OnDestroy()
	{
		// Undoes the FadeOut from Setup. The null-conditional skips the call when no theme audio
		// source exists.
		ThemeAudioSource.Instance?.FadeIn();
		base.OnDestroy();
	}

	private void Setup(List<BeatSequenceType> sequenceTypesToLearn = null)
	{
		ThemeAudioSource.Instance?.FadeOut(0.1f);
		// The dialog is at full scale while its pages are set up and positioned, and is left at
		// zero scale at the end of Setup.
		DialogTransform.localScale = Vector3.one;
		facesFigurizerOptions = CreateFigurizerOptions(true);
		staticFigurizerOptions = CreateFigurizerOptions(false);
		currentFigurizerOptions = facesFigurizerOptions;
		grid.Init(OnGridBackButtonClick, OnToggleFacesButtonClick, OnFigureClick);
		details.Init(OnToggleFacesButtonClick, OnTreeButtonClick, OnDetailsBackButtonClick, OnDetailsForwardButtonClick);
		tree.Init(OnTreeBackButtonClick, OnToggleFacesButtonClick);
		isLearningSequence = sequenceTypesToLearn != null;
		if (isLearningSequence)
		{
			grid.gameObject.SetActive(false);
			// A zero duration jumps straight to the details page. The grid is deactivated first
			// because learning mode never shows it.
			StartPageMove(GotoDetails(0f));
			details.SetOptions(currentFigurizerOptions, sequenceTypesToLearn, 0, true, false);
		}
		else
		{
			StartPageMove(GotoGrid(0f));
			grid.SetOptions(currentFigurizerOptions, false);
		}
		DialogTransform.localScale = Vector3.zero;
	}

	private static FigurizerOptions CreateFigurizerOptions(bool useNoteFaces)
	{
		FigurizerOptions defaultOptions = FigurizerOptions.GetDefaultOptions();
		defaultOptions.scale = 1f;
		defaultOptions.distancePowerValue = 10f;
		defaultOptions.noteDistanceMultiplier = 3f;
		defaultOptions.centerFigurePositions = true;
		defaultOptions.useAnimatedNotes = useNoteFaces;
		// Without faces, medium skinners replace the defaults. Every other option is the same in
		// both sets.
		if (!useNoteFaces)
		{
			defaultOptions.noteSkinner = new MediumNoteSkinner();
			defaultOptions.restSkinner = new MediumRestSkinner();
			defaultOptions.unionSkinner = new MediumUnionSkinner();
		}
		return defaultOptions;
	}

	private void OnToggleFacesButtonClick()
	{
		// Flips between the two shared sets by reference, then gives the new set to every page so
		// all three stay in step.
		currentFigurizerOptions = ((currentFigurizerOptions != facesFigurizerOptions) ? facesFigurizerOptions : staticFigurizerOptions);
		grid.SetOptions(currentFigurizerOptions);
		details.SetOptions(currentFigurizerOptions);
		tree.SetOptions(currentFigurizerOptions, false);
	}

	private void OnGridBackButtonClick()
	{
		if (IsInteractive)
		{
			Close(false);
		}
	}

	private void OnDetailsForwardButtonClick()
	{
		if (IsInteractive)
		{
			Close(false);
		}
	}

	private void OnDetailsBackButtonClick()
	{
		StartPageMove(GotoGrid(0.2f));
		// The grid was deactivated at the end of the move to details, so its animations are
		// refreshed on the way back.
		grid.RefreshAnimations();
	}

	private void OnTreeBackButtonClick()
	{
		StartPageMove(GotoDetails(0.2f));
		// Passing null keeps the details' current options and only refreshes the page.
		details.SetOptions(null);
	}

	private void OnFigureClick(BeatSequenceType sequenceType, int index)
	{
		StartPageMove(GotoDetails(0.2f));
		details.SetOptions(currentFigurizerOptions, grid.GetAllShownNotes(), index, false);
	}

	private void OnTreeButtonClick()
	{
		StartPageMove(GotoTree(0.2f));
		tree.SetOptions(currentFigurizerOptions, isLearningSequence);
	}

	/// <summary>
	/// A new move stops the one still running, with its tweens, so the end of an earlier move never
	/// disables the page shown now.
	/// </summary>
	private void StartPageMove(IEnumerator move)
	{
		this.StopAndNullCoroutine(ref pageMove);
		pageMoveSequence?.Kill();
		pageMove = StartCoroutine(move);
	}

	/// <summary>
	/// Each Goto enables the target page and its buttons at once and turns off the other pages'
	/// buttons before the slide. Pages that leave are deactivated only after the tween completes,
	/// so they stay visible while sliding out.
	/// </summary>
	private IEnumerator GotoGrid(float duration = 0.2f)
	{
		grid.SetEnabled(true);
		grid.SetEnabledButtons(true);
		details.SetEnabledButtons(false);
		tree.SetEnabledButtons(false);
		yield return MoveObjects(Vector2.zero, detailsStartPosition, treeStartPosition, duration);
		details.SetEnabled(false);
		tree.SetEnabled(false);
	}

	private IEnumerator GotoDetails(float duration = 0.2f)
	{
		details.SetEnabled(true);
		details.SetEnabledButtons(true);
		grid.SetEnabledButtons(false);
		tree.SetEnabledButtons(false);
		yield return MoveObjects(pagesOffscreenPosition, Vector2.zero, treeStartPosition - new Vector2(HorizontalPageSpacing, 0f), duration);
		grid.SetEnabled(false);
		tree.SetEnabled(false);
	}

	private IEnumerator GotoTree(float duration = 0.2f)
	{
		tree.SetEnabled(true);
		tree.SetEnabledButtons(true);
		grid.SetEnabledButtons(false);
		details.SetEnabledButtons(false);
		yield return MoveObjects(pagesOffscreenPosition, pagesOffscreenPosition, Vector2.zero, duration);
		grid.SetEnabled(false);
		details.SetEnabled(false);
	}

	private IEnumerator MoveObjects(Vector2 gridPos, Vector2 detailsPos, Vector2 treePos, float duration)
	{
		// All three tweens start at time zero with the same duration and easing. The sequence is
		// stored so StartPageMove can kill it.
		pageMoveSequence = DOTween.Sequence().Insert(0f, grid.transform.DOLocalMove(gridPos, duration).SetEase(Ease.OutQuad))
			.Insert(0f, details.transform.DOLocalMove(detailsPos, duration).SetEase(Ease.OutQuad))
			.Insert(0f, tree.transform.DOLocalMove(treePos, duration).SetEase(Ease.OutQuad));
		yield return pageMoveSequence.WaitForCompletion();
	}
}
