using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a sequence of sections (slides, animations) one after another: a section moves on when its
/// duration runs out or on the player's forward key, goes back on a backward key when the sequence
/// allows it, and the whole sequence ends after its last section or on a forced-end key.
/// </summary>
public class VisualSequenceManager
{
	public abstract class VisualSequence
	{
		public bool CanGoForward = true;
		public bool CanGoBackward;
		public bool CanForcefullyEnd;
		/// <summary>
		/// When true the manager enables the entered section and disables the one left.
		/// </summary>
		public bool AutoManageEnabledSections = true;
		/// <summary>
		/// Replaces the default forced-end keys when set.
		/// </summary>
		public List<KeyCode> OverrideForcedEndKeys;

		public static List<KeyCode> GetDefaultForcedEndKeys()
		{
			return new List<KeyCode> { KeyCode.Escape };
		}

		public static List<KeyCode> GetDefaultForwardKeys()
		{
			return new List<KeyCode> { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space, KeyCode.RightArrow, KeyCode.Mouse0 };
		}

		public static List<KeyCode> GetDefaultBackwardKeys()
		{
			return new List<KeyCode> { KeyCode.LeftArrow, KeyCode.Backspace };
		}

		public abstract int GetSectionCount();
		public abstract float GetSectionDuration(int sectionIndex);
		public abstract float GetSectionEnterDuration(int sectionIndex);
		public abstract float GetSectionExitDuration(int sectionIndex);
		public abstract void SetEnabledSection(int sectionIndex, bool enable);
		public abstract void EnterSection(int sectionIndex, float duration, bool isForward, bool doSkip);
		public abstract void ExitSection(int sectionIndex, float duration, bool isForward, bool doSkip);
		/// <summary>
		/// Called when a section is left while its enter animation still runs.
		/// </summary>
		public abstract void ResetAnimatingSection(int sectionIndex);
		public abstract void End(bool wasForced);
	}

	private readonly VisualSequence sequence;
	private int currentSection = -1;
	private float timeInSection;
	private bool hasEnded;

	public VisualSequenceManager(VisualSequence sequence)
	{
		this.sequence = sequence;
		if (sequence.AutoManageEnabledSections)
		{
			for (int i = 0; i < sequence.GetSectionCount(); i++)
			{
				sequence.SetEnabledSection(i, false);
			}
		}

		if (sequence.GetSectionCount() == 0)
		{
			Finish(false);
		}
		else
		{
			GoToSection(0, true, false);
		}
	}

	/// <summary>
	/// Called every frame; acceptInput false ignores the keys but lets time run.
	/// </summary>
	public void Update(bool acceptInput)
	{
		if (hasEnded)
		{
			return;
		}

		timeInSection += Time.deltaTime;

		if (acceptInput)
		{
			if (sequence.CanForcefullyEnd && AnyKeyDown(sequence.OverrideForcedEndKeys ?? VisualSequence.GetDefaultForcedEndKeys()))
			{
				Finish(true);
				return;
			}
			if (sequence.CanGoForward && AnyKeyDown(VisualSequence.GetDefaultForwardKeys()))
			{
				GoForward(true);
				return;
			}
			if (sequence.CanGoBackward && currentSection > 0 && AnyKeyDown(VisualSequence.GetDefaultBackwardKeys()))
			{
				GoToSection(currentSection - 1, false, true);
				return;
			}
		}

		if (timeInSection >= sequence.GetSectionDuration(currentSection))
		{
			GoForward(false);
		}
	}

	private void GoForward(bool doSkip)
	{
		if (currentSection + 1 >= sequence.GetSectionCount())
		{
			Finish(false);
		}
		else
		{
			GoToSection(currentSection + 1, true, doSkip);
		}
	}

	private void GoToSection(int sectionIndex, bool isForward, bool doSkip)
	{
		if (currentSection >= 0)
		{
			if (timeInSection < sequence.GetSectionEnterDuration(currentSection))
			{
				sequence.ResetAnimatingSection(currentSection);
			}
			sequence.ExitSection(currentSection, sequence.GetSectionExitDuration(currentSection), isForward, doSkip);
			if (sequence.AutoManageEnabledSections)
			{
				sequence.SetEnabledSection(currentSection, false);
			}
		}

		currentSection = sectionIndex;
		timeInSection = 0;
		if (sequence.AutoManageEnabledSections)
		{
			sequence.SetEnabledSection(sectionIndex, true);
		}
		sequence.EnterSection(sectionIndex, sequence.GetSectionEnterDuration(sectionIndex), isForward, doSkip);
	}

	private void Finish(bool wasForced)
	{
		hasEnded = true;
		sequence.End(wasForced);
	}

	private static bool AnyKeyDown(List<KeyCode> keys)
	{
		foreach (var key in keys)
		{
			if (Input.GetKeyDown(key))
			{
				return true;
			}
		}
		return false;
	}
}
