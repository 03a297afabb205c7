/*
 * Shows the active profile's name in a localized label and plays a forward or backward animation
 * on the player area. On start and on each profile load, the area animates forward for 2.5 seconds
 * and then back. Pointer enter and exit cancel that timed run and set the direction directly.
 * hasAnimatedForward keeps the same direction from playing twice in a row.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class PlayerArea : MonoBehaviour
{
    [SerializeField]
    Animation playerAnimation;
    [SerializeField]
    TextMeshProUGUI label;

    bool hasAnimatedForward;

    void Awake()
    {
        Events.AddListener<ProfileLoadEvent>(onProfileLoaded);
        Language.OnLanguageChanged += onLanguageChange;
    }

    void OnDestroy()
    {
        Events.RemoveListener<ProfileLoadEvent>(onProfileLoaded);
        Language.OnLanguageChanged -= onLanguageChange;
    }

    void OnEnable()
    {
        playerAnimation.SetAtBeginning();
        playerAnimation.Play();
        // Resets the direction flag so that the next forward request plays again after
        // re-enabling.
        hasAnimatedForward = false;
    }

    void Start()
    {
        animateArea();
    }

    public void OnPlayerButtonPointerEnter()
    {
        // Stopping by name works because animateArea starts the coroutine with the same string.
        StopCoroutine("animateForAWhile");
        animateForwards();
    }

    public void OnPlayerButtonPointerExit()
    {
        StopCoroutine("animateForAWhile");
        animateBackwards();
    }

    void animateForwards()
    {
        if (hasAnimatedForward == false)
        {
            playerAnimation.SetForwards();
            playerAnimation.Play();
            hasAnimatedForward = true;
        }
    }

    void animateBackwards()
    {
        if (hasAnimatedForward == true)
        {
            playerAnimation.SetBackwards();
            playerAnimation.Play();
            hasAnimatedForward = false;
        }
    }

    void onProfileLoaded(ProfileLoadEvent ev)
    {
        animateArea();
    }

    void onLanguageChange()
    {
        setText();
    }

    void animateArea()
    {
        setText();
        StopCoroutine("animateForAWhile");
        StartCoroutine("animateForAWhile");
    }

    IEnumerator animateForAWhile()
    {
        animateForwards();
        yield return new WaitForSeconds(2.5f);
        animateBackwards();
    }

    void setText()
    {
        string name = UserProfile.Active.Name;
        // One particular profile name is displayed under a different name.
        if (name == "desbloqueartudo!")
        {
            name = "Cyrolia";
        }
        label.text = string.Format(Language.Get("main-menu-player-area"), name);
    }
}
