// Stand-in for DOTween (a store asset, not served by any registry): the three tweens the scripts use,
// each easing out over its duration in game time until its target is destroyed.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static void DOFade(this Image target, float endValue, float duration) =>
            To(target, target.color.a, endValue, duration, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a));

        public static void DOFillAmount(this Image target, float endValue, float duration) =>
            To(target, target.fillAmount, endValue, duration, f => target.fillAmount = f);

        public static void DOLocalMoveY(this Transform target, float endValue, float duration) =>
            To(target, target.localPosition.y, endValue, duration, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z));

        static void To(UnityEngine.Object target, float from, float to, float duration, Action<float> set)
        {
            IEnumerator Run()
            {
                for (float t = 0; t < duration && target;)
                {
                    yield return null;
                    t += Time.deltaTime;
                    var x = Mathf.Clamp01(t / duration);
                    if (target) set(from + (to - from) * (1 - (1 - x) * (1 - x)));
                }
            }
            Engine.StartRoutine(null, Run());
        }
    }
}
