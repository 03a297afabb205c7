// Stand-in for DOTween: ShortcutExtensions, the DO... shortcuts on the engine's core types
// (Transform, RectTransform, SpriteRenderer, CanvasGroup) and DOKill/DOComplete on a component.
// Each tweens a property through a getter and a setter, with the object as the tween's target.
using UnityEngine;

namespace DG.Tweening
{
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    /// <summary>
    /// DOKill and DOComplete here take no flag, unlike DOTween's, whose optional complete flag
    /// completes the tweens before killing them and whose optional withCallbacks flag fires their
    /// callbacks on completion.
    /// </summary>
    public static class ShortcutExtensions
    {
        // Component

        /// <summary>Kills the tweens whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target) => DOTween.Kill(target);

        /// <summary>Completes the tweens whose target is this component; returns how many.</summary>
        public static int DOComplete(this Component target) => DOTween.Complete(target);

        // Transform: position

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
            => TweenManager.Create(() => target.position, v => target.position = v, endValue, duration, Plugs.Vector3, target);

        /// <summary>
        /// DOMoveX, DOMoveY, DOLocalMove, DOLocalMoveY, DOAnchorPosY and DOSizeDelta take no
        /// snapping argument in this stub, unlike DOTween, whose versions take an optional one that
        /// snaps the values to integers.
        /// </summary>
        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
            => TweenManager.Create(() => target.position.x, v => { var p = target.position; p.x = v; target.position = p; }, endValue, duration, Plugs.Float, target);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
            => TweenManager.Create(() => target.position.y, v => { var p = target.position; p.y = v; target.position = p; }, endValue, duration, Plugs.Float, target);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
            => TweenManager.Create(() => target.localPosition, v => target.localPosition = v, endValue, duration, Plugs.Vector3, target);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
            => TweenManager.Create(() => target.localPosition.y, v => { var p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, duration, Plugs.Float, target);

        /// <summary>Moves the local position by an amount, adding each step's change, so it blends with
        /// other tweens and changes to the same position.</summary>
        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration)
        {
            var moved = Vector3.zero;
            return TweenManager.Create(() => moved, v =>
            {
                var change = v - moved;
                moved = v;
                target.localPosition += change;
            }, byValue, duration, Plugs.Vector3, target);
        }

        // Transform: rotation

        /// <summary>Fast: to the end angles the shortest way; FastBeyond360: through the angles as given;
        /// WorldAxisAdd/LocalAxisAdd: adds the angles around the world or the local axes.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd)
            {
                var startWorld = Quaternion.identity;
                var startLocal = Quaternion.identity;
                var added = (TweenerCore<Vector3>)TweenManager.Create(() => Vector3.zero, v =>
                {
                    if (mode == RotateMode.LocalAxisAdd) target.localRotation = startLocal * Quaternion.Euler(v);
                    else target.rotation = Quaternion.Euler(v) * startWorld;
                }, endValue, duration, Plugs.Vector3, target);
                added.onStartup = () =>
                {
                    startWorld = target.rotation;
                    startLocal = target.localRotation;
                };
                return added;
            }
            var t = (TweenerCore<Vector3>)TweenManager.Create(
                () => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration, Plugs.Vector3, target);
            if (mode == RotateMode.Fast)
                t.adjustEnd = (start, end) => new Vector3(
                    start.x + Mathf.DeltaAngle(start.x, end.x), start.y + Mathf.DeltaAngle(start.y, end.y), start.z + Mathf.DeltaAngle(start.z, end.z));
            return t;
        }

        // Transform: scale

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => TweenManager.Create(() => target.localScale, v => target.localScale = v, endValue, duration, Plugs.Vector3, target);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => TweenManager.Create(() => target.localScale.y, v => { var s = target.localScale; s.y = v; target.localScale = s; }, endValue, duration, Plugs.Float, target);

        // RectTransform

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => TweenManager.Create(() => target.anchoredPosition.x, v => { var p = target.anchoredPosition; p.x = v; target.anchoredPosition = p; }, endValue, duration, Plugs.Float, target, snapping);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
            => TweenManager.Create(() => target.anchoredPosition.y, v => { var p = target.anchoredPosition; p.y = v; target.anchoredPosition = p; }, endValue, duration, Plugs.Float, target);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
            => TweenManager.Create(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, Plugs.Vector2, target);

        // SpriteRenderer

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
            => TweenManager.Create(() => target.color, v => target.color = v, endValue, duration, Plugs.Color, target);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => TweenManager.Create(() => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration, Plugs.Float, target);

        // CanvasGroup

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => TweenManager.Create(() => target.alpha, v => target.alpha = v, endValue, duration, Plugs.Float, target);
    }
}
