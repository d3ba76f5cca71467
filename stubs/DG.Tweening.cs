// Stand-in for DOTween (namespace DG.Tweening), which is not here: the one tween the scripts use,
// moved on by the host's frames.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad }

    public class Tweener
    {
        /// <summary>
        /// New tweens ease linearly here; DOTween's default ease is OutQuad unless its settings
        /// change it.
        /// </summary>
        internal Ease Ease = Ease.Linear;
        internal TweenCallback Completed;

        public Tweener SetEase(Ease ease) { Ease = ease; return this; }
        public Tweener OnComplete(TweenCallback callback) { Completed = callback; return this; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            var tween = new Tweener();
            Color from = target.color;
            float start = Time.time;
            Host.Tweens.Add(() =>
            {
                float t = duration <= 0 ? 1 : Mathf.Clamp01((Time.time - start) / duration);
                float k = tween.Ease == Ease.OutQuad ? 1 - (1 - t) * (1 - t) : t;
                target.color = new Color(from.r + (endValue.r - from.r) * k, from.g + (endValue.g - from.g) * k,
                    from.b + (endValue.b - from.b) * k, from.a + (endValue.a - from.a) * k);
                if (t < 1)
                    return true;
                tween.Completed?.Invoke();
                return false;
            });
            return tween;
        }
    }
}
