/*
 * Shows and hides objects by scale with DOTween. Pop activates the object and grows it from zero
 * to the scale recorded in Awake with an overshooting OutBack ease. UnPop shrinks it linearly to
 * zero and can deactivate it at the end. The static helpers add the component when it is missing
 * and set the duration before animating, either one object or each direct child.
 */
using DG.Tweening;
using UnityEngine;

public class PopInGameObject : MonoBehaviour {
    public float delay = 0f;
    public float duration;
    public bool disableAfterUnPop = false;
    /// <summary>
    /// Captured once in Awake. If the object is at zero scale when the component is added, every
    /// pop grows it to zero.
    /// </summary>
    Vector3 originalScale;
    Transform thisTransform;

    void Awake() {
        thisTransform = transform;
        originalScale = thisTransform.localScale;
    }

    public void Pop() {
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        thisTransform.localScale = Vector3.zero;
        // The delay applies only to popping; UnPop starts at once.
        thisTransform.DOScale(originalScale, duration)
                     .SetDelay(delay)
                     .SetEase(Ease.OutBack)
                     .OnComplete(OnPopEnd);
    }

    public void UnPop() {
        // Inactive objects are not animated, so OnUnPopEnd does not run for them.
        if (!gameObject.activeSelf) {
            return;
        }
        thisTransform.DOScale(Vector3.zero, duration)
                     .SetEase(Ease.Linear)
                     .OnComplete(OnUnPopEnd);
    }

    public void OnPopEnd() {
        // Sets the exact recorded scale once the tween completes.
        thisTransform.localScale = originalScale;
    }

    public void OnUnPopEnd() {
        if (disableAfterUnPop) {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Adding the component early makes Awake record the object's current scale before any pop sets
    /// it to zero.
    /// </summary>
    public static void Init(GameObject obj) {
        if (obj.GetComponent<PopInGameObject>() == null) {
            obj.AddComponent<PopInGameObject>();
        }
    }

    public static PopInGameObject Pop(GameObject obj, float duration = 0.15f) {
        PopInGameObject popIn = obj.GetComponent<PopInGameObject>();
        if (popIn == null) {
            popIn = obj.AddComponent<PopInGameObject>();
        }
        popIn.duration = duration;
        popIn.Pop();
        return popIn;
    }

    /// <summary>
    /// Here disableAfterUnPop defaults to true, whereas the field defaults to false.
    /// </summary>
    public static PopInGameObject UnPop(GameObject obj, float duration = 0.15f, bool disableAfterUnPop = true) {
        PopInGameObject popIn = obj.GetComponent<PopInGameObject>();
        if (popIn == null) {
            popIn = obj.AddComponent<PopInGameObject>();
        }
        popIn.duration = duration;
        popIn.disableAfterUnPop = disableAfterUnPop;
        popIn.UnPop();
        return popIn;
    }

    public static void PopChildren(GameObject obj, float duration = 0.15f) {
        // The parent is activated so its children can show; the parent itself is not scaled.
        if (!obj.activeSelf) {
            obj.SetActive(true);
        }
        foreach (Transform element in obj.transform) {
            Pop(element.gameObject, duration);
        }
    }

    /// <summary>
    /// The parent stays active; only its children shrink and, by default, deactivate.
    /// </summary>
    public static void UnPopChildren(GameObject obj, float duration = 0.15f, bool disableAfterUnPop = true) {
        foreach (Transform element in obj.transform) {
            UnPop(element.gameObject, duration, disableAfterUnPop);
        }
    }
}
