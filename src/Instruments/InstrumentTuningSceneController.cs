using UnityEngine;

/// <summary>
/// The temple of instruments, where InstrumentController cycles, plays and saves the instrument;
/// back returns to the level selection.
/// </summary>
public class InstrumentTuningSceneController : MonoBehaviour
{
	public void OnBackButtonClick()
	{
		SceneLoader.LoadScene(SceneId.LevelSelection);
	}
}
