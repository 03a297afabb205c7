using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The start-up scene's sequence, from launch to the first real scene. Subclasses fill in each
/// step; the order is fixed here.
/// </summary>
public abstract class AppStartupBase : MonoBehaviour
{
	protected abstract void InitializePrioritizedSystems();
	protected abstract int LoadLastRunAppVersion();
	protected abstract void UpdateLastRunAppVersion();
	protected abstract void RunPrioritizedCompatibilityUpdates(int lastRunVersion);
	protected abstract void InitializeOtherSystems();
	protected abstract void SetupRuntimeSettings();
	protected abstract bool LoadLastUser();
	protected abstract void CallLanguageChooser(Action onLanguageChosen);
	protected abstract void DisplayUnlockDialog(Action onContinue);
	protected abstract void RunApp();

	private IEnumerator Start()
	{
		InitializePrioritizedSystems();

		int lastRunVersion = LoadLastRunAppVersion();
		// Nothing may write to the data folder before these: they copy an old install's data
		// only where the folder has none.
		RunPrioritizedCompatibilityUpdates(lastRunVersion);
		foreach (var updater in GetComponents<CompatibilityUpdater>())
			yield return updater.ExecuteUpdate(lastRunVersion);
		UpdateLastRunAppVersion();

		Userdata.Load();
		InitializeOtherSystems();
		SetupRuntimeSettings();

		if (!LoadLastUser())
		{
			bool languageChosen = false;
			CallLanguageChooser(() => languageChosen = true);
			while (!languageChosen)
				yield return null;
		}

		if (!Userdata.HasFeature(AppFeatures.FullVersion))
		{
			bool canContinue = false;
			DisplayUnlockDialog(() => canContinue = true);
			while (!canContinue)
				yield return null;
		}

		RunApp();
	}
}
