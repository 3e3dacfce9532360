// Stand-in for DOTween (DG.Tweening): the tween manager, advanced each frame by a component of its own. Not the library's code.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // Lives on the "[DOTween]" object (kept across scene loads), made on first use; each engine frame moves
    // every playing tween on by Time.deltaTime.
    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update(Time.deltaTime);
        }

        void OnDestroy()
        {
            DOTween.Detach(this);
        }
    }
}

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent component;

        /// <summary>
        /// Only float and Vector2 overloads of To exist in this stub; the library also has them for
        /// other value types such as Vector3, Color and Quaternion.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k);
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k);
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        // A tweener from the value read when it starts (or, after From(), from the given value) to the end value.
        internal static Tweener Make<T>(object target, DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T), to = end;
            bool fromSet = false;
            var t = new Tweener { target = target, duration = Math.Max(0, duration) };
            t.startup = () =>
            {
                if (!fromSet)
                    start = get();
            };
            t.from = () =>
            {
                fromSet = true;
                start = end;
                to = get();
                set(start);
            };
            t.apply = k => set(lerp(start, to, k));
            return Add(t);
        }

        internal static T Add<T>(T t) where T : Tween
        {
            if (component == null)
            {
                Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                component = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
            return t;
        }

        internal static void Nest(Tween t)
        {
            tweens.Remove(t);
        }

        /// <summary>
        /// Tweens are matched by target only, since this stub has no tween ids; the library's
        /// DOTween.Kill also matches a tween's id.
        /// </summary>
        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.active && t.parent == null && ReferenceEquals(t.target, target))
                {
                    t.Kill(complete);
                    n++;
                }
            }
            tweens.RemoveAll(t => !t.active);
            return n;
        }

        internal static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null || !t.playing)
                    continue;
                if (t.TargetGone)
                {
                    t.active = false;
                    continue;
                }
                try
                {
                    t.Goto(t.backwards ? t.elapsed - dt : t.elapsed + dt);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: a tween's target failed, the tween is killed: " + e.Message);
                    t.active = false;
                }
                if (!t.backwards && t.complete)
                {
                    t.playing = false;
                    if (t.autoKill)
                        t.active = false;
                }
                else if (t.backwards && t.elapsed <= 0)
                    t.playing = false;
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }

        internal static void Detach(DOTweenComponent c)
        {
            if (ReferenceEquals(component, c))
            {
                Clear();
                component = null;
            }
        }

        static void Clear()
        {
            foreach (var t in tweens)
                t.active = false;
            tweens.Clear();
        }
    }
}
