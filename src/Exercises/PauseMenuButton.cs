using UnityEngine;

/// <summary>
/// The exercise scenes' pause control: its click pauses the game and opens the options; closing
/// them resumes, or restarts the exercise at the profile's difficulty when the options report a
/// change that needs a restart.
/// </summary>
public class PauseMenuButton : MonoBehaviour
{
	public void OnClick()
	{
		Events.Raise(new PauseGameEvent { paused = true });
		OptionsMenuDialog.Create(needsRestart =>
		{
			Events.Raise(new PauseGameEvent { paused = false });
			if (needsRestart)
			{
				Events.Raise(new ResetMetronomeDifficultyEvent());
				Events.Raise(new ResetGameEvent());
			}
		});
	}
}
