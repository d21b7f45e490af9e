// Stand-in for DOTween (DG.Tweening): a tween moves its value over the frames of its duration, then fires OnComplete;
// a Sequence runs its tweens and callbacks on one timeline. A hidden "[DOTween]" object updates them every frame,
// as the real library does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float duration;
        internal float position;
        internal bool started;
        internal bool completed;
        internal bool nested;
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;

        /// <summary>Moves the tween to that time of its own timeline.</summary>
        internal void Goto(float time)
        {
            if (!started)
            {
                started = true;
                Begin();
            }
            position = Mathf.Min(time, duration);
            Apply(position);
            onUpdate?.Invoke();
            if (position >= duration && !completed)
            {
                completed = true;
                onComplete?.Invoke();
            }
        }

        protected virtual void Begin()
        {
        }

        protected abstract void Apply(float time);
    }

    /// <summary>A tween of one value from where it stands when the tween starts to its end value.</summary>
    public sealed class Tweener : Tween
    {
        private readonly Action _capture;
        private readonly Action<float> _apply;

        internal Tweener(float duration, Action capture, Action<float> apply)
        {
            this.duration = duration;
            _capture = capture;
            _apply = apply;
        }

        protected override void Begin() => _capture();

        /// <summary>
        /// Progress runs linearly from 0 to 1 here, with no easing, whereas a real DOTween tween
        /// eases with OutQuad by default. A zero duration jumps straight to the end.
        /// </summary>
        protected override void Apply(float time) => _apply(duration <= 0f ? 1f : time / duration);
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> _tweens = new List<(float, Tween)>();
        private readonly List<(float at, TweenCallback callback)> _callbacks = new List<(float, TweenCallback)>();
        private float _fired = -1f;

        internal void Add(float at, Tween tween)
        {
            tween.nested = true;
            _tweens.Add((at, tween));
            duration = Mathf.Max(duration, at + tween.duration);
        }

        internal void Add(float at, TweenCallback callback)
        {
            _callbacks.Add((at, callback));
            duration = Mathf.Max(duration, at);
        }

        protected override void Apply(float time)
        {
            foreach ((float at, Tween tween) in _tweens)
            {
                if (time >= at && !tween.completed)
                {
                    tween.Goto(time - at);
                }
            }
            foreach ((float at, TweenCallback callback) in _callbacks.ToArray())
            {
                if (at > _fired && at <= time)
                {
                    callback();
                }
            }
            _fired = time;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> Active = new List<Tween>();
        private static Updater _updater;

        public static Sequence Sequence() => Play(new Sequence());

        internal static T Play<T>(T tween) where T : Tween
        {
            if (!_updater)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _updater = go.AddComponent<Updater>();
            }
            Active.Add(tween);
            return tween;
        }

        internal static Tweener To(float duration, Action capture, Action<float> apply) => Play(new Tweener(duration, capture, apply));

        internal sealed class Updater : MonoBehaviour
        {
            /// <summary>Tweens die with the DOTween object (as at quitting or a cleared scene).</summary>
            private void OnDestroy()
            {
                Active.Clear();
            }

            private void Update()
            {
                foreach (Tween tween in Active.ToArray())
                {
                    if (tween.nested || tween.completed)
                    {
                        Active.Remove(tween);
                    }
                    else
                    {
                        tween.Goto(tween.started ? tween.position + Time.deltaTime : 0f);
                    }
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(s.duration, t);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Add(s.duration, callback);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            s.Add(atPosition, callback);
            return s;
        }
    }

    /// <summary>The tweens of Unity's components that the game uses.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return DOTween.To(duration, () => from = target.position, t => target.position = Vector3.Lerp(from, endValue, t));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return DOTween.To(duration, () => from = target.localPosition, t => target.localPosition = Vector3.Lerp(from, endValue, t));
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.To(duration, () => from = target.volume, t => target.volume = Mathf.Lerp(from, endValue, t));
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            Color from = default;
            return DOTween.To(duration, () => from = target.color, t => target.color = Color.Lerp(from, endValue, t));
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            Color from = default;
            return DOTween.To(duration, () => from = target.color, t => target.color = Color.Lerp(from, endValue, t));
        }

        /// <summary>Swings the position by the punch and back, vibrato times, dying out; it ends where it began.</summary>
        public static Tweener DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato = 10)
        {
            Vector2 from = default;
            // Unlike DOTween's DOPunchAnchorPos, this has no elasticity or snapping argument. The
            // swing is a sine of the progress that fades linearly to nothing.
            return DOTween.To(duration, () => from = target.anchoredPosition,
                t => target.anchoredPosition = from + punch * (Mathf.Sin(t * vibrato * Mathf.PI) * (1f - t)));
        }

        /// <summary>Shakes the position by up to strength, dying out; it ends where it began.</summary>
        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100f)
        {
            Vector2 from = default;
            // A new random offset inside the circle is picked every frame and shrinks with the
            // progress. DOTween instead builds a path from vibrato and randomness, which this
            // overload does not take.
            return DOTween.To(duration, () => from = target.anchoredPosition,
                t => target.anchoredPosition = t >= 1f ? from : from + UnityEngine.Random.insideUnitCircle * (strength * (1f - t)));
        }
    }
}
