/*
 * Options dialog that records the active profile's sound delay, difficulty and microphone setting
 * when it opens. It shows a restart warning for each setting that now differs from that record.
 * Global setting-change events drive the warnings. On close, the exit callback receives whether
 * any warning is still visible.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenuDialog : Dialog
{
	[Header("Options Menu Dialog")]
	public Button BackButton;

	[SerializeField]
	private OptionsMenuController optionsMenu;

	[Header("Restart Warnings")]
	[SerializeField]
	private RectTransform RestartDifficultyWarning;

	[SerializeField]
	private RectTransform RestartDelayWarning;

	[SerializeField]
	private RectTransform RestartMicrophoneWarining;

	private float originalSoundDelay;

	private Difficulty originalDifficulty;

	private bool originalUseMicrophone;

	private Coroutine sliderAdjustRoutine;

	public event Action<bool> OnExitOptions;

	public static OptionsMenuDialog Create(Action<bool> onCloseOptions = null)
	{
		OptionsMenuDialog optionsMenuDialog = (OptionsMenuDialog)Dialog.Create("Dialogs/Options Menu Dialog", null, null, true, 1);
		optionsMenuDialog.Setup(onCloseOptions);
		return optionsMenuDialog;
	}

	private void Setup(Action<bool> onCloseOptions)
	{
		OnExitOptions = onCloseOptions;
		// Snapshot taken once, before any change, as the baseline for every later comparison.
		originalSoundDelay = UserProfile.Active.SoundDelay;
		originalDifficulty = UserProfile.Active.Difficulty;
		originalUseMicrophone = UserProfile.Active.UseMicrophone;
		BackButton.onClick.AddListener(OnBackClick);
	}

	protected override void Start()
	{
		base.Start();
		ScrollRect scrollRect = optionsMenu.GetComponent<ScrollRect>();
		// Pins the scroll view to the top every frame until the open animation ends, then stops.
		Coroutine adjustSlider = StartCoroutine(AdjustSlider(scrollRect));
		base.OnEndOpenAnimation += delegate
		{
			StopCoroutine(adjustSlider);
		};
		// Listeners are added in Start and removed in OnDestroy.
		Events.AddListener<SoundDelayChangeEvent>(OnSoundDelayChanged);
		Events.AddListener<DifficultyChangeEvent>(OnDifficultyChanged);
		Events.AddListener<UseMicrophoneChangeEvent>(OnUseMicrophoneChanged);
		Events.AddListener<SetActiveObjectsEvent>(OnSetActiveObjects);
	}

	protected override void OnDestroy()
	{
		Events.RemoveListener<SoundDelayChangeEvent>(OnSoundDelayChanged);
		Events.RemoveListener<DifficultyChangeEvent>(OnDifficultyChanged);
		Events.RemoveListener<UseMicrophoneChangeEvent>(OnUseMicrophoneChanged);
		Events.RemoveListener<SetActiveObjectsEvent>(OnSetActiveObjects);
	}

	private IEnumerator AdjustSlider(ScrollRect scrollRect)
	{
		while (true)
		{
			yield return null;
			scrollRect.verticalNormalizedPosition = 1f;
		}
	}

	public override void Cancel()
	{
		OnBackClick();
	}

	private void OnBackClick()
	{
		if (IsInteractive)
		{
			Close(false);
			// True if at least one restart warning is still shown, meaning a changed setting has
			// not been set back.
			this.OnExitOptions?.Invoke(RestartDelayWarning.gameObject.activeSelf || RestartDifficultyWarning.gameObject.activeSelf || RestartMicrophoneWarining.gameObject.activeSelf);
		}
	}

	private void OnSoundDelayChanged(SoundDelayChangeEvent ev)
	{
		// Each handler compares with the snapshot, not the previous value. Changing the delay from
		// 0.1 to 0.2 shows the warning, and setting it back to 0.1 hides it again.
		optionsMenu.AnimateWarning(RestartDelayWarning, originalSoundDelay != UserProfile.Active.SoundDelay);
	}

	private void OnDifficultyChanged(DifficultyChangeEvent ev)
	{
		optionsMenu.AnimateWarning(RestartDifficultyWarning, originalDifficulty != UserProfile.Active.Difficulty);
	}

	private void OnUseMicrophoneChanged(UseMicrophoneChangeEvent ev)
	{
		optionsMenu.AnimateWarning(RestartMicrophoneWarining, originalUseMicrophone != UserProfile.Active.UseMicrophone);
	}

	private void OnSetActiveObjects(SetActiveObjectsEvent ev)
	{
		// Shows or hides the dialog as the event asks, and only calls SetActive when the state
		// actually changes.
		if (base.gameObject.activeSelf != ev.Active)
		{
			base.gameObject.SetActive(ev.Active);
		}
	}
}
