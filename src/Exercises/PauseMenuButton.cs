using UnityEngine;

/// <summary>
/// The exercise scenes' pause control: its click pauses the game, with the score's clock, and opens
/// the options; closing them resumes, or restarts the exercise at the profile's difficulty when the
/// options report a change that needs a restart.
/// </summary>
public class PauseMenuButton : MonoBehaviour
{
	[SerializeField]
	private ScoreController scoreController;

	public void OnClick()
	{
		Events.Raise(new PauseGameEvent { paused = true });
		// The score stops updating, so its clock stands still until the game resumes.
		scoreController.enabled = false;
		OptionsMenuDialog.Create(needsRestart =>
		{
			scoreController.enabled = true;
			Events.Raise(new PauseGameEvent { paused = false });
			if (needsRestart)
			{
				Events.Raise(new ResetMetronomeDifficultyEvent());
				Events.Raise(new ResetGameEvent());
			}
		});
	}
}
