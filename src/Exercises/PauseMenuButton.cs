using UnityEngine;

/// <summary>
/// The exercise scenes' pause control: its click pauses the game, hides the objects that
/// SetActiveObjectsEvent shows and hides, and opens the options; closing them resumes, or restarts
/// the exercise when the options report a change that needs a restart.
/// </summary>
public class PauseMenuButton : MonoBehaviour
{
	public void OnClick()
	{
		Events.Raise(new PauseGameEvent { paused = true });
		Events.Raise(new SetActiveObjectsEvent { Active = false });
		OptionsMenuDialog.Create(needsRestart =>
		{
			Events.Raise(new SetActiveObjectsEvent { Active = true });
			Events.Raise(new PauseGameEvent { paused = false });
			if (needsRestart)
				Events.Raise(new ResetGameEvent());
		});
	}
}
