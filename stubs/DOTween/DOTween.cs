// Stands in for DOTween (DG.Tweening): the tweens the scripts use, advanced each frame by a hidden kept
// behaviour from the value at the tween's start, with easing, loops, delay and OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only five eases exist in this stub; DOTween offers many more.
    /// </summary>
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InBounce,
        OutBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public class Tween
    {
        internal Object _target;
        internal float _duration, _delay, _elapsed;
        internal int _loops = 1;
        internal LoopType _loopType;
        internal Ease _ease = Ease.OutQuad;
        internal TweenCallback _onComplete;
        internal Func<Action<float>> _begin;
        Action<float> _apply;

        internal bool Update(float dt)
        {
            if (_target == null)
                return false;
            _elapsed += dt;
            if (_elapsed < _delay)
                return true;
            _apply = _apply ?? _begin();
            float t = _elapsed - _delay;
            int loop = _duration <= 0 ? _loops : (int)(t / _duration);
            if (_loops >= 0 && loop >= _loops)
            {
                _apply(_loopType == LoopType.Yoyo && _loops % 2 == 0 ? 0 : 1);
                _onComplete?.Invoke();
                return false;
            }
            float p = (t - loop * _duration) / _duration;
            _apply(Evaluate(_loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - p : p));
            return true;
        }

        float Evaluate(float t)
        {
            switch (_ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2 - t);
                case Ease.OutBounce: return Bounce(t);
                default: return 1 - Bounce(1 - t);
            }
        }

        static float Bounce(float t)
        {
            if (t < 1 / 2.75f)
                return 7.5625f * t * t;
            if (t < 2 / 2.75f)
                return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
            if (t < 2.5f / 2.75f)
                return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
            return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
        }
    }

    public class Tweener : Tween
    {
    }

    public static class DOTween
    {
        static readonly List<Tween> _tweens = new List<Tween>();
        static GameObject _driver;

        internal static Tweener To(Object target, float duration, Func<Action<float>> begin)
        {
            if (_driver == null)
            {
                _tweens.Clear();
                _driver = new GameObject("[DOTween]");
                _driver.AddComponent<Driver>();
                Object.DontDestroyOnLoad(_driver);
            }
            var tween = new Tweener { _target = target, _duration = duration, _begin = begin };
            _tweens.Add(tween);
            return tween;
        }

        class Driver : MonoBehaviour
        {
            void Update()
            {
                foreach (Tween tween in _tweens.ToArray())
                    if (!tween.Update(Time.deltaTime))
                        _tweens.Remove(tween);
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(target, duration, () => Lerp(target.localScale, endValue, v => target.localScale = v));

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(target, duration, () => Lerp(target.localPosition, endValue, v => target.localPosition = v));

        /// <summary>
        /// The stub freezes y and z at their values when the tween starts and writes them back
        /// every frame. DOTween's DOMoveX changes only x, so a concurrent y move survives there but
        /// not here. DOLocalMoveX below behaves the same way.
        /// </summary>
        public static Tweener DOMoveX(this Transform target, float endValue, float duration) =>
            DOTween.To(target, duration, () => Lerp(target.position, new Vector3(endValue, target.position.y, target.position.z), v => target.position = v));

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            DOTween.To(target, duration, () => Lerp(target.localPosition, new Vector3(endValue, target.localPosition.y, target.localPosition.z), v => target.localPosition = v));

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            DOTween.To(target, duration, () =>
            {
                float start = target.color.a;
                return p => target.color = new Color(target.color.r, target.color.g, target.color.b, start + (endValue - start) * p);
            });

        static Action<float> Lerp(Vector3 start, Vector3 end, Action<Vector3> set) => p => set(start + (end - start) * p);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween._ease = ease;
            return tween;
        }

        public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
        {
            tween._loops = loops;
            tween._loopType = loopType;
            return tween;
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween._delay = delay;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween._onComplete = action;
            return tween;
        }
    }
}
