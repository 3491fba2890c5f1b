// Stand-in for DOTween (DG.Tweening): tweens and delayed calls advanced each frame by one hidden runner, with the shortcuts the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    /// <summary>
    /// Only four of DOTween's easings exist here.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        InCubic,
        OutCubic
    }

    public class Tween
    {
        internal Component target;
        internal float duration;
        internal float delay;
        internal float elapsed;
        internal bool ignoreTimeScale;
        internal bool started;
        internal bool killed;
        internal Ease ease = Ease.OutQuad;
        internal Action onStart;
        internal Action<float> onUpdate;
        internal TweenCallback onComplete;

        /// <summary>
        /// Returns the base Tween here, whereas DOTween's SetDelay is generic and keeps the
        /// caller's tween type.
        /// </summary>
        public Tween SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        internal void Advance(float dt)
        {
            elapsed += dt;
            if (elapsed < delay)
                return;
            if (!started)
            {
                started = true;
                if (onStart != null) onStart();
            }
            float t = duration <= 0 ? 1 : Mathf.Min(1, (elapsed - delay) / duration);
            if (onUpdate != null) onUpdate(Evaluate(t));
            if (t >= 1)
            {
                killed = true;
                if (onComplete != null) onComplete();
            }
        }

        float Evaluate(float t)
        {
            switch (ease)
            {
                case Ease.OutQuad: return -t * (t - 2);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return (t - 1) * (t - 1) * (t - 1) + 1;
                default: return t;
            }
        }
    }

    class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent instance;
        List<Tween> tweens = new List<Tween>();

        internal static Tween Add(Component target, float duration, Action onStart, Action<float> onUpdate)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenComponent>();
            }
            Tween tween = new Tween { target = target, duration = duration, onStart = onStart, onUpdate = onUpdate };
            instance.tweens.Add(tween);
            return tween;
        }

        internal static void Kill(Component target)
        {
            if (instance == null)
                return;
            foreach (Tween tween in instance.tweens)
                if (ReferenceEquals(tween.target, target)) tween.killed = true;
        }

        void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.killed && !ReferenceEquals(tween.target, null) && tween.target == null)
                    tween.killed = true;
                if (!tween.killed)
                    tween.Advance(tween.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            tweens.RemoveAll(tween => tween.killed);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Tween tween = DOTweenComponent.Add(null, delay, null, null);
            tween.ignoreTimeScale = ignoreTimeScale;
            tween.onComplete = callback;
            return tween;
        }

        public static Tween Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return DOTweenComponent.Add(null, duration, null, e => onVirtualUpdate(from + (to - from) * e));
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Returns nothing and has no complete flag here, unlike DOTween's DOKill, which can
        /// complete the tweens first and returns how many it killed.
        /// </summary>
        public static void DOKill(this Component target)
        {
            DOTweenComponent.Kill(target);
        }

        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTweenComponent.Add(target, duration, () => from = target.position, e => target.position = from + (endValue - from) * e);
        }

        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTweenComponent.Add(target, duration, () => from = target.localScale, e => target.localScale = from + (endValue - from) * e);
        }

        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            float from = 0;
            return DOTweenComponent.Add(target, duration, () => from = target.anchoredPosition.y, e => target.anchoredPosition = new Vector2(target.anchoredPosition.x, from + (endValue - from) * e));
        }

        public static Tween DOFade(this Graphic target, float endValue, float duration)
        {
            float from = 0;
            return DOTweenComponent.Add(target, duration, () => from = target.color.a, e =>
            {
                Color color = target.color;
                color.a = from + (endValue - from) * e;
                target.color = color;
            });
        }
    }
}
