/*
 * Keeps this object active only while the current exercise's game type matches the serialized one.
 */
using UnityEngine;

public class DisableIfNotGameType : MonoBehaviour
{
	[SerializeField]
	private GameType gameType;

	private void Awake()
	{
		gameObject.SetActive(Overlord.CurrentExercise.GameType == gameType);
	}
}
