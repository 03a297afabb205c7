/*
 * Sets the helper arrow's sprite to match the player's difficulty, once in Awake and again on each
 * difficulty change event. It subscribes in Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;

public class HelperArrowController : MonoBehaviour
{
    #region MonoBehaviour Methods

    private void Awake()
    {
        Events.AddListener<DifficultyChangeEvent>(onDifficultyChanged);
        setSpriteFromDifficulty(UserProfile.Active.Difficulty);
    }

    private void OnDestroy()
    {
        Events.RemoveListener<DifficultyChangeEvent>(onDifficultyChanged);
    }

    #endregion

    #region Events

    private void onDifficultyChanged(DifficultyChangeEvent ev)
    {
        setSpriteFromDifficulty(ev.Difficulty);
    }

    private void setSpriteFromDifficulty(Difficulty difficulty)
    {
        // The sprite is looked up under Resources by the difficulty's string form. If no sprite
        // matches, the renderer is given a null sprite.
        Sprite sprite = Resources.Load<Sprite>("Helper Arrow Sprites/Helper Arrow " + difficulty);
        GetComponent<SpriteRenderer>().sprite = sprite;
    }

    #endregion
}
