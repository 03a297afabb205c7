/*
 * A three-step rating dialog that changes its text and button actions in place instead of opening
 * new screens. Start caches the button labels, scales the panel in and asks whether the player
 * likes the app: yes leads to the store question, no to the contact question. The public click
 * methods only call whichever delegates the current step installed, so each setup method replaces
 * all three. Every final answer calls hideMenu, which shrinks and then destroys the panel;
 * disabling the panel also destroys it.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RateMenu : MonoBehaviour
{
    public TextMeshProUGUI Text;
    public Button ButtonYes;
    public Button ButtonNo;
    public Button ButtonAskLater;

    /// <summary>
    /// Installed by the current question step and called by the public click handlers; they stay
    /// null until Start has run setupLikeQuestion.
    /// </summary>
    private Action onYesClick;
    private Action onNoClick;
    private Action onAskLaterClick;

    /// <summary>
    /// Label texts inside the three buttons, looked up once in Start.
    /// </summary>
    private TextMeshProUGUI textButtonRate;
    private TextMeshProUGUI textButtonCancel;
    private TextMeshProUGUI textButtonAskLater;

    private void Start()
    {
        textButtonRate = ButtonYes.GetComponentInChildren<TextMeshProUGUI>();
        textButtonCancel = ButtonNo.GetComponentInChildren<TextMeshProUGUI>();
        textButtonAskLater = ButtonAskLater.GetComponentInChildren<TextMeshProUGUI>();

        // From() makes the panel grow from scale 0 to its current scale over 0.2 s.
        DOTween.Sequence().Join(transform.DOScale(0f, 0.2f).From());

        setupLikeQuestion();
    }

    /// <summary>
    /// Once the menu is deactivated, by any path, it is removed for good and cannot be shown again.
    /// </summary>
    private void OnDisable()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// First step. Yes resets the counter and moves to the store question. No writes "false" to the
    /// global rate file, whose existence keeps IsTimeForRating false, then moves to the contact
    /// question. Ask later resets the counter and closes.
    /// </summary>
    private void setupLikeQuestion()
    {
        Text.text = string.Format(Language.Get("rate-question-like"), Language.Get("app-name"));
        textButtonRate.text = Language.Get("rate-question-like-answer-yes");
        textButtonCancel.text = Language.Get("rate-question-like-answer-no");
        textButtonAskLater.text = Language.Get("rate-question-store-answer-ask-later");
        ButtonAskLater.gameObject.SetActive(true);

        animateTextPop();

        onYesClick = () =>
        {
            Rating.ResetRateCounter();
            setupStoreQuestion();
        };

        onNoClick = () =>
        {
            Rating.WriteToGlobalRateFile("false");
            setupContactQuestion();
        };

        onAskLaterClick = () =>
        {
            Rating.ResetRateCounter();
            hideMenu();
        };
    }

    /// <summary>
    /// Yes and No both write the global rate file, so the dialog is not offered again; only Ask
    /// later resets the counter instead.
    /// </summary>
    private void setupStoreQuestion()
    {
        Text.text = Language.Get("rate-question-store");
        textButtonRate.text = Language.Get("rate-question-store-answer-yes");
        textButtonCancel.text = Language.Get("rate-question-store-answer-no");
        textButtonAskLater.text = Language.Get("rate-question-store-answer-ask-later");
        ButtonAskLater.gameObject.SetActive(true);

        animateTextPop();

        onYesClick = () =>
        {
            Rating.WriteToGlobalRateFile("true");
            Rating.OpenStorePageToRate();
            hideMenu();
        };

        onNoClick = () =>
        {
            Rating.WriteToGlobalRateFile("false");
            hideMenu();
        };

        onAskLaterClick = () =>
        {
            Rating.ResetRateCounter();
            hideMenu();
        };
    }

    /// <summary>
    /// This step has no ask-later choice, so the button is hidden and its delegate does nothing.
    /// </summary>
    private void setupContactQuestion()
    {
        Text.text = Language.Get("rate-question-contact");
        textButtonRate.text = Language.Get("rate-question-contact-answer-yes");
        textButtonCancel.text = Language.Get("rate-question-contact-answer-no");
        ButtonAskLater.gameObject.SetActive(false);

        animateTextPop();

        onYesClick = () =>
        {
            Rating.OpenEmailForFeedback();
            hideMenu();
        };

        onNoClick = () =>
        {
            hideMenu();
        };

        onAskLaterClick = () => { };
    }

    private void animateTextPop()
    {
        // DOComplete finishes any pop that is still running, so a quick answer does not start the
        // new pop from a half-scaled text.
        Text.transform.DOComplete();
        Text.transform.DOScale(Vector3.zero, 0.2f).From();
    }

    private void hideMenu()
    {
        // The null check covers the object being destroyed before the tween ends, for instance by
        // OnDisable.
        transform.DOScale(0f, 0.35f).OnComplete(() =>
        {
            if (gameObject != null)
            {
                Destroy(gameObject);
            }
        });
    }

    public void OnYesClick()
    {
        onYesClick();
    }

    public void OnNoClick()
    {
        onNoClick();
    }

    public void OnAskMeLaterClick()
    {
        onAskLaterClick();
    }
}
