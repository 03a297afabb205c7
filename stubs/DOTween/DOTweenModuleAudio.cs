// Stand-in for DOTween: the audio module's shortcuts (DOTweenModuleAudio): an AudioSource's volume
// fade, with the source as the tween's target.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleAudio
    {
        /// <summary>Tweens the volume towards a value clamped to 0..1.</summary>
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
            => TweenManager.Create(() => target.volume, v => target.volume = v, Mathf.Clamp01(endValue), duration, Plugs.Float, target);
    }
}
