// Stand-in for DOTween's Modules/DOTweenModuleUI: the UI shortcuts the game calls. Own code.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Image target, Color endValue, float duration)
            => TweenManager.To(target, () => target.color, c => target.color = c, TweenManager.Lerp, endValue, duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => TweenManager.To(target, () => target.alpha, a => target.alpha = a, TweenManager.Lerp, endValue, duration);
    }
}
