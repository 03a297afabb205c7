/*
 * Base class for feature-unlock dialogs that fade out their two texts and fly a totem image onto a
 * target rect before closing. Cancel goes through Confirm, and Confirm only starts the animation.
 * The base Dialog's Confirm runs later, in the tween's completion callback. isAnimating is set
 * once and never cleared here, so presses during or after the animation do nothing.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public abstract class FeatureUnlockedDialog : Dialog
{
    [Header("Feature Unlocked Dialog")]
    [SerializeField]
    private RectTransform TotemImage = null;
    [SerializeField]
    private RectTransform targetTotemImageLocation = null;

    [SerializeField]
    private TextMeshProUGUI TextLarge = null;
    [SerializeField]
    private TextMeshProUGUI TextSmall = null;

    [SerializeField]
    private AudioClip AnimationSound = null;

    private bool isAnimating;

    public override void Cancel()
    {
        Confirm();
    }

    public override void Confirm()
    {
        if (isAnimating)
            return;

        Animate();
    }

    private void Animate()
    {
        isAnimating = true;

        SoundsPlayer.PlaySound(AnimationSound);

        PopInGameObject.UnPop(TextLarge.gameObject, 0.15f, true);
        PopInGameObject.UnPop(TextSmall.gameObject, 0.15f, true);

        // Reparenting with worldPositionStays false and new anchors would move the totem, so its
        // world position is saved and restored to keep it in place before tweening.
        var originalTotemPos = TotemImage.position;
        TotemImage.SetParent(targetTotemImageLocation.parent, false);
        TotemImage.anchorMin = targetTotemImageLocation.anchorMin;
        TotemImage.anchorMax = targetTotemImageLocation.anchorMax;
        TotemImage.position = originalTotemPos;

        // X, Y (eased InBack) and size tween together over 1 s, then the size pulses to 110% and
        // back in two 0.2 s steps, 1.4 s in all.
        DOTween.Sequence()
            .Join(TotemImage.DOAnchorPosX(targetTotemImageLocation.anchoredPosition.x, 1))
            .Join(TotemImage.DOAnchorPosY(targetTotemImageLocation.anchoredPosition.y, 1).SetEase(Ease.InBack))
            .Join(TotemImage.DOSizeDelta(targetTotemImageLocation.sizeDelta, 1))
            .Append(TotemImage.DOSizeDelta(targetTotemImageLocation.sizeDelta * 1.1f, 0.2f))
            .Append(TotemImage.DOSizeDelta(targetTotemImageLocation.sizeDelta, 0.2f))
            .OnComplete(() =>
            {
                // The totem is hidden, and only then does the dialog close through the base
                // Dialog's Confirm.
                TotemImage.gameObject.SetActive(false);
                base.Confirm();
            });
    }
}
