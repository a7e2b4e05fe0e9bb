// Stand-in for DOTween (DG.Tweening): the one tween that the scripts use, which moves a transform's x
// over game time on the stand-in engine's frames and then runs its OnComplete callback. Not DOTween.
using System;
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tweener
    {
        internal TweenCallback onComplete;

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            var tween = new Tweener();
            Engine.Run(Move(target, endValue, duration, tween));
            return tween;
        }

        static IEnumerator Move(Transform target, float endValue, float duration, Tweener tween)
        {
            float startValue = target.position.x;
            for (float t = 0; t < duration;)
            {
                yield return null;
                t += Time.deltaTime;
                var p = target.position;
                p.x = startValue + (endValue - startValue) * Math.Min(t / duration, 1);
                target.position = p;
            }
            tween.onComplete?.Invoke();
        }
    }
}
