// Stand-in for the Unity engine (UnityEngine): coroutine and invoke scheduling. Not the engine's code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Scheduler
    {
        class Inv { public MonoBehaviour mb; public string name; public float at, rate; public bool dead; }

        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Inv> invokes = new List<Inv>();

        internal static void Clear() { routines.Clear(); invokes.Clear(); }

        internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, root = routine };
            co.stack.Push(routine);
            routines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            co.waitEndOfFrame = false;
            co.waitUntil = -1f;
            co.waitFor = null;
            co.waitOp = null;
            while (!co.done)
            {
                var e = co.stack.Peek();
                bool moved;
                try
                {
                    moved = e.MoveNext();
                }
                catch (System.Exception ex)
                {
                    Debug.LogException(ex);
                    co.done = true;
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                var y = e.Current;
                if (y is WaitForSeconds w) { co.waitUntil = Time.time + w.seconds; return; }
                if (y is WaitForEndOfFrame) { co.waitEndOfFrame = true; return; }
                if (y is Coroutine c) { if (c.done) continue; co.waitFor = c; return; }
                if (y is AsyncOperation op) { if (op.isDone) continue; co.waitOp = op; return; }
                if (y is IEnumerator n) { co.stack.Push(n); continue; }
                // Any other yielded value, null included, resumes on the next frame, as in Unity,
                // but a WaitForFixedUpdate that gets here also waits only one frame, unlike Unity,
                // which resumes it after the next fixed step.
                return;
            }
        }

        internal static void Run(bool endOfFrame)
        {
            foreach (var co in routines.ToArray())
            {
                if (co.done || co.owner == null) continue;
                if (co.waitEndOfFrame != endOfFrame) continue;
                if (!endOfFrame && co.lastFrame == Time.frameCount) continue;
                if (co.waitUntil >= 0f && Time.time < co.waitUntil) continue;
                if (co.waitFor != null && !co.waitFor.done) continue;
                if (co.waitOp != null && !co.waitOp.isDone) continue;
                Step(co);
            }
            routines.RemoveAll(co => co.done || co.owner == null);
        }

        internal static void Stop(MonoBehaviour mb, Coroutine c, IEnumerator e)
        {
            foreach (var co in routines)
                if (ReferenceEquals(co.owner, mb) && (c == null && e == null || co == c || e != null && co.root == e))
                    co.done = true;
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
        {
            invokes.Add(new Inv { mb = mb, name = name, at = Time.time + time, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string name)
        {
            foreach (var i in invokes) if (ReferenceEquals(i.mb, mb) && (name == null || i.name == name)) i.dead = true;
        }

        internal static bool IsInvoking(MonoBehaviour mb, string name)
        {
            return invokes.Exists(i => !i.dead && ReferenceEquals(i.mb, mb) && (name == null || i.name == name));
        }

        internal static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.dead || i.mb == null || Time.time < i.at) continue;
                if (i.rate > 0f) i.at += i.rate; else i.dead = true;
                var m = Lifecycle.FindMethod(i.mb.GetType(), i.name, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.name + " couldn't be called.");
                else Lifecycle.Invoke(m, i.mb, null);
            }
            invokes.RemoveAll(i => i.dead || i.mb == null);
        }
    }
}
