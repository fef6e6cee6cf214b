// Small working replacement for DOTween (DG.Tweening): tweens that run over the frames' time and
// set their value on the way, sequences, delayed calls, and DOTweenAnimation kept plain.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening {
    public enum Ease { Linear, OutBack, InBack }

    public enum PathType { Linear }

    public class Tween {
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1, loopsDone;
        /// <summary>
        /// Tweens start Linear here, while DOTween's default ease is OutQuad, so motion moves at an
        /// even speed unless SetEase is called.
        /// </summary>
        internal Ease ease = Ease.Linear;
        internal Action onStart;
        internal Action<float> apply;
        internal Action onComplete;
        internal bool started, killed, nested;

        /// <summary>Advances by dt; true once the tween has run its last loop.</summary>
        internal virtual bool Advance(float dt) {
            elapsed += dt;
            if (elapsed < delay) {
                return false;
            }
            if (!started) {
                started = true;
                onStart?.Invoke();
            }
            float p = duration <= 0 ? 1f : Math.Min(1f, (elapsed - delay) / duration);
            apply?.Invoke(p >= 1f ? 1f : Eased(p));
            if (p < 1f) {
                return false;
            }
            if (!nested && (loops == -1 || ++loopsDone < loops)) {
                elapsed = delay;
                return false;
            }
            onComplete?.Invoke();
            return true;
        }

        internal virtual void Restart() {
            elapsed = 0;
        }

        private float Eased(float p) {
            const float c1 = 1.70158f, c3 = c1 + 1f;
            switch (ease) {
                case Ease.OutBack:
                    return 1f + c3 * (float)Math.Pow(p - 1f, 3) + c1 * (float)Math.Pow(p - 1f, 2);
                case Ease.InBack:
                    return c3 * p * p * p - c1 * p * p;
                default:
                    return p;
            }
        }
    }

    public class Tweener : Tween { }

    /// <summary>Plays its tweens one after another.</summary>
    public class Sequence : Tween {
        internal readonly List<Tween> tweens = new List<Tween>();
        private int _current;

        internal override bool Advance(float dt) {
            elapsed += dt;
            if (elapsed < delay) {
                return false;
            }
            while (_current < tweens.Count && tweens[_current].Advance(dt)) {
                _current++;
                dt = 0;
            }
            if (_current < tweens.Count) {
                return false;
            }
            if (loops == -1 || ++loopsDone < loops) {
                _current = 0;
                tweens.ForEach(t => t.Restart());
                elapsed = delay;
                return false;
            }
            onComplete?.Invoke();
            return true;
        }

        public Sequence Append(Tween t) {
            DOTween.Tweens.Remove(t);
            t.nested = true;
            tweens.Add(t);
            return this;
        }
    }

    public static class DOTween {
        internal static readonly List<Tween> Tweens = new List<Tween>();

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T t) where T : Tween {
            Tweens.Add(t);
            return t;
        }

        /// <summary>
        /// A tween whose target has been destroyed is dropped, as DOTween's safe mode does.
        /// </summary>
        internal static void Update(float dt) {
            foreach (var t in Tweens.ToList()) {
                if (t.killed || (t.target is UnityEngine.Object o && o == null) || t.Advance(dt)) {
                    Tweens.Remove(t);
                }
            }
        }

        internal static void KillAll() => Tweens.Clear();

        internal static Tweener To(object target, Action<float> apply, float duration, Action onStart = null) {
            return Add(new Tweener { target = target, apply = apply, duration = duration, onStart = onStart });
        }
    }

    public static class DOVirtual {
        /// <summary>
        /// ignoreTimeScale is not used, and the call fires after delay seconds of frame time;
        /// DOTween uses this flag to choose between scaled and unscaled time.
        /// </summary>
        public static Tween DelayedCall(float delay, Action callback, bool ignoreTimeScale = true) {
            return DOTween.Add(new Tweener { delay = delay, onComplete = callback });
        }
    }

    public static class TweenSettingsExtensions {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween {
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween {
            t.loops = loops;
            return t;
        }

        public static T OnComplete<T>(this T t, Action action) where T : Tween {
            t.onComplete = action;
            return t;
        }

        /// <summary>Safe on a null tween.</summary>
        public static void Kill(this Tween t, bool complete = false) {
            // The complete flag is ignored. The tween is only marked, then dropped on the next
            // Update without reaching its end value or running OnComplete. DOTween, when complete
            // is set, first completes the tween.
            if (t != null) {
                t.killed = true;
            }
        }
    }

    public static class ShortcutExtensions {
        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
            var from = Vector3.zero;
            return DOTween.To(target, p => target.localScale = p >= 1f ? endValue : Vector3.Lerp(from, endValue, p), duration, () => from = target.localScale);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) {
            float from = 0;
            return DOTween.To(target, p => {
                var v = target.localPosition;
                v.y = p >= 1f ? endValue : from + (endValue - from) * p;
                target.localPosition = v;
            }, duration, () => from = target.localPosition.y);
        }

        /// <summary>Moves linearly through the points, each leg taking time in proportion to its length.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear) {
            var points = new List<Vector3>();
            return DOTween.To(target, p => target.position = PointAt(points, p), duration, () => {
                points.Clear();
                points.Add(target.position);
                points.AddRange(path);
            });
        }

        private static Vector3 PointAt(List<Vector3> points, float p) {
            var legs = points.Zip(points.Skip(1), (a, b) => (a, b, length: Length(b - a))).ToList();
            float total = legs.Sum(l => l.length), left = p * total;
            foreach (var (a, b, length) in legs) {
                if (left <= length && length > 0) {
                    return Vector3.Lerp(a, b, left / length);
                }
                left -= length;
            }
            return points[points.Count - 1];
        }

        private static float Length(Vector3 v) => (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) {
            float from = 0;
            return DOTween.To(target, p => target.alpha = from + (endValue - from) * p, duration, () => from = target.alpha);
        }

        /// <summary>Kills every tween whose target is this object.</summary>
        public static int DOKill(this Component target, bool complete = false) {
            // complete is ignored here too, so killed tweens stay where they stopped instead of
            // jumping to their end.
            var killed = DOTween.Tweens.Where(t => ReferenceEquals(t.target, target)).ToList();
            killed.ForEach(t => t.killed = true);
            return killed.Count;
        }
    }

    /// <summary>An animation set up in the editor; here it only remembers which way it last played.</summary>
    public class DOTweenAnimation : MonoBehaviour {
        public bool playedForward;

        public void DOPlayForward() => playedForward = true;

        public void DOPlayBackwards() => playedForward = false;
    }
}
