/*
 * Drives a UI clock. One ratio sets the pointer angle, the radial fill and the fill alpha. Play,
 * pause and reset keep the tick-tock sound in step with an IsRunning flag that other code reads.
 */
using DG.Tweening;
using UnityEngine;

public class ScoreControllerClock : MonoBehaviour
{
    [SerializeField] private GameObject timerObject;
    [SerializeField] private UnityEngine.UI.Image clockPointerImage;
    [SerializeField] private UnityEngine.UI.Image fillImage;
    [SerializeField] private AudioSource ticTacAudioSource;

    private bool isRunning;

    public bool IsRunning => isRunning;

    public void Reset()
    {
        isRunning = false;
        SetClockRatio(0f);
        ticTacAudioSource.Stop();

        // Only a hidden timer is popped in again.
        if (!timerObject.activeSelf)
        {
			PopInGameObject.Pop(timerObject, .15f);
        }
    }

    public void SetClockRatio(float ratio)
    {
        // A negative z angle turns clockwise, so a ratio of 0.25 gives -90 degrees, a quarter
        // turn.
        clockPointerImage.transform.localRotation = Quaternion.Euler(0, 0, ratio * -360);
        fillImage.fillAmount = ratio;
        fillImage.SetAlpha(ratio);
    }

    public void PlayTimer()
    {
        isRunning = true;
        ticTacAudioSource.Play();
    }

    public void PauseTimer()
    {
        isRunning = false;
        ticTacAudioSource.Pause();
    }

    public void SetActive(bool isActive)
    {
        timerObject.SetActive(isActive);
    }
}
