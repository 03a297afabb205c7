// Stand-in for DOTween: the UI module's shortcuts (DOTweenModuleUI): the fade of a Graphic (Image,
// Text...) and an Image's fill amount, with the object as the tween's target.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => TweenManager.Create(() => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration, Plugs.Float, target);

        /// <summary>Tweens the fill amount towards a value clamped to 0..1.</summary>
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
            => TweenManager.Create(() => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue), duration, Plugs.Float, target);
    }
}
