// Stand-in for the Unity engine (UnityEngine): scripts, coroutines, invokes and yield instructions. Not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Scheduler.Start(this, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Scheduler.Stop(this, routine, null); }
        public void StopCoroutine(IEnumerator routine) { if (routine != null) Scheduler.Stop(this, null, routine); }
        public void StopAllCoroutines() { Scheduler.Stop(this, null, null); }

        public void Invoke(string methodName, float time) { Scheduler.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Scheduler.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return Scheduler.IsInvoking(this, methodName); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator root;
        internal bool done;
        internal float waitUntil = -1f;
        internal bool waitRealtime, waitEndOfFrame;
        internal Coroutine waitFor;
        internal AsyncOperation waitOp;
        internal int lastFrame;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until;
        /// <summary>
        /// The wait is timed from construction and never restarts, so a cached instance waits only
        /// on its first yield. Unity's starts timing at the first keepWaiting check and resets when
        /// the wait ends, so one instance can be yielded again.
        /// </summary>
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
}
