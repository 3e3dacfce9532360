// Stand-in for DOTween (DG.Tweening): tweens, tweeners, sequences, eases and callbacks. Not the library's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    /// <summary>
    /// Only five eases exist in this stub; the library's Ease enum has many more, such as InOutSine
    /// and OutBounce.
    /// </summary>
    public enum Ease { Linear, OutQuad, InCubic, InQuart, OutBack }
    /// <summary>
    /// PathType, PathMode and RotateMode keep only some of the library's values; RotateMode there
    /// also has FastBeyond360, WorldAxisAdd and LocalAxisAdd.
    /// </summary>
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Full3D }
    public enum RotateMode { Fast }

    // A tween: elapsed time over its loops, callbacks, and its state in the manager.
    public abstract class Tween
    {
        internal object target;
        internal Sequence parent;
        internal float duration, elapsed;
        internal int loops = 1, completedLoops;
        internal bool active = true, playing = true, backwards, autoKill = true, complete, started;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete, onStepComplete;
        internal TweenCallback<int> onWaypointChange;

        internal float Total { get { return loops < 0 ? float.MaxValue : duration * loops; } }
        internal bool TargetGone { get { return target is UnityEngine.Object o && o == null; } }

        internal virtual void Startup() { }
        internal abstract void Render(float pos);
        internal virtual void LoopRestart() { }

        // Moves the tween to a time over all its loops, rendering it and firing loop and completion callbacks.
        internal void Goto(float to)
        {
            if (!active)
                return;
            if (!started)
            {
                started = true;
                Startup();
            }
            float total = Total;
            to = to < 0 ? 0 : to > total ? total : to;
            if (to >= elapsed)
            {
                if (complete)
                    return;
                elapsed = to;
                while (active)
                {
                    float loopStart = completedLoops * duration;
                    if (duration > 0 && to < loopStart + duration)
                    {
                        Render(to - loopStart);
                        break;
                    }
                    Render(duration);
                    completedLoops++;
                    if (loops >= 0 && completedLoops >= loops)
                    {
                        complete = true;
                        Call(onStepComplete);
                        Call(onComplete);
                        break;
                    }
                    Call(onStepComplete);
                    LoopRestart();
                    if (duration <= 0)
                        break;
                }
            }
            else
            {
                elapsed = to;
                if (complete)
                {
                    complete = false;
                    completedLoops = loops - 1;
                }
                while (completedLoops > 0 && to < completedLoops * duration)
                    completedLoops--;
                Render(to - completedLoops * duration);
            }
        }

        internal void Kill(bool andComplete)
        {
            if (!active || parent != null)
                return;
            if (andComplete && loops >= 0)
                Goto(Total);
            active = false;
        }

        internal static void Call(TweenCallback cb)
        {
            if (cb == null)
                return;
            try
            {
                cb();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e);
            }
        }

        internal static float Eval(Ease e, float k)
        {
            switch (e)
            {
                case Ease.Linear: return k;
                case Ease.InCubic: return k * k * k;
                case Ease.InQuart: return k * k * k * k;
                case Ease.OutBack:
                    k -= 1;
                    return k * k * (2.70158f * k + 1.70158f) + 1;
                default: return -k * (k - 2);
            }
        }
    }

    // A tween of one value: the shortcut or DOTween.To that made it gives what to read and write.
    public class Tweener : Tween
    {
        internal Action startup, from;
        internal Action<float> apply;

        internal Tweener()
        {
        }

        internal override void Startup()
        {
            startup?.Invoke();
        }

        internal override void Render(float pos)
        {
            apply(duration > 0 ? Eval(ease, pos / duration) : 1);
        }
    }

    // Tweens, intervals and callbacks laid out on one timeline, played as one tween.
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        List<Item> items = new List<Item>();
        float lastAt, last;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(lastAt, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || !t.active || t.parent != null || started)
                return this;
            t.parent = this;
            DOTween.Nest(t);
            items.Add(new Item { at = atPosition, tween = t });
            lastAt = atPosition;
            duration = Math.Max(duration, atPosition + t.Total);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            lastAt = duration;
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new Item { at = duration, callback = callback });
            lastAt = duration;
            return this;
        }

        internal override void Startup()
        {
            items = items.OrderBy(i => i.at).ToList();
        }

        internal override void Render(float pos)
        {
            float to = duration > 0 ? Eval(ease, pos / duration) * duration : 0;
            bool forward = to >= last;
            last = to;
            for (int n = 0; n < items.Count && active; n++)
            {
                var it = items[forward ? n : items.Count - 1 - n];
                if (it.callback != null)
                {
                    if (forward && !it.fired && to >= it.at)
                    {
                        it.fired = true;
                        Call(it.callback);
                    }
                    else if (!forward && to < it.at)
                        it.fired = false;
                }
                else if (!it.tween.TargetGone)
                {
                    if (to >= it.at)
                        it.tween.Goto(to - it.at);
                    else if (it.tween.started)
                        it.tween.Goto(0);
                }
            }
        }

        internal override void LoopRestart()
        {
            for (int n = items.Count - 1; n >= 0; n--)
            {
                items[n].fired = false;
                if (items[n].tween != null && items[n].tween.started && !items[n].tween.TargetGone)
                    items[n].tween.Goto(0);
            }
            last = 0;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
                t.ease = ease;
            return t;
        }

        /// <summary>
        /// There is no LoopType argument here, so every loop restarts from the beginning, whereas
        /// the library can also yoyo or loop incrementally.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && !t.started)
                t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t != null)
                t.autoKill = autoKillOnCompletion;
            return t;
        }

        // The tween runs from the given value to the current one; the target jumps to the given value now.
        public static T From<T>(this T t) where T : Tweener
        {
            if (t != null && !t.started)
                t.from?.Invoke();
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
                t.onComplete = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
                t.onStepComplete = action;
            return t;
        }

        // Called with each waypoint index a path tween reaches, 0 (its start) included.
        public static T OnWaypointChange<T>(this T t, TweenCallback<int> action) where T : Tween
        {
            if (t != null)
                t.onWaypointChange = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            t?.Kill(complete);
        }

        public static void PlayBackwards(this Tween t) => Play(t, true);

        public static void PlayForward(this Tween t) => Play(t, false);

        static void Play(Tween t, bool backwards)
        {
            if (t == null || !t.active || t.parent != null)
                return;
            t.backwards = backwards;
            t.playing = true;
        }

        /// <summary>
        /// includeDelay is ignored in this stub, which has no tween delays; the library restarts
        /// with or without the delay as asked.
        /// </summary>
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.active || t.parent != null)
                return;
            t.backwards = false;
            if (t.started)
            {
                t.Goto(0);
                t.LoopRestart();
            }
            t.complete = false;
            t.completedLoops = 0;
            t.elapsed = 0;
            t.playing = true;
        }

        // False once the tween is killed (auto-kill kills it on completion).
        public static bool IsComplete(this Tween t)
        {
            return t != null && t.active && t.complete;
        }

        // True until the tween is killed.
        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }
    }
}
