/*
 * Schedules callbacks on real time through a DontDestroyOnLoad singleton. AddTimerTask queues a
 * TimerTask, Update fires each due task and drops tasks whose repeat count reaches zero, and pause
 * and resume events from EventMgr freeze the timers and then shift them by the length of the
 * pause.
 */
using System.Collections.Generic;
using UnityEngine;

public class Timer : DDOLSingleton<Timer>
{
    /// <summary>
    /// Only tasks still in this list fire; removing a task is how it is stopped.
    /// </summary>
    private List<TimerTask> m_timerTask = new List<TimerTask>();

    private  bool bPaused = false;
    private float stopTime;

    void Start()
    {
        DDOLSingleton<EventMgr>.Instance.Reg("EvtOnPause", OnGamePause,this);
        DDOLSingleton<EventMgr>.Instance.Reg("EvtOnResume", EvtOnResume, this);
    }

    public void Update()
    {
        // Walks a copy backwards, so a callback may stop timers; the ones it stopped are skipped.
        TimerTask[] tasks = m_timerTask.ToArray();
        for (int i = tasks.Length - 1; i >= 0; --i)
        {
            var task = tasks[i];
            if (null != task && m_timerTask.Contains(task))
            {
                // Uses realtimeSinceStartup, so Time.timeScale has no effect, and nothing fires
                // while paused.
                if (!bPaused && task.nextActTime < Time.realtimeSinceStartup)
                {
                    task.DoAct();
                    // Tasks with a negative count never reach zero and repeat until they are
                    // stopped or cleared.
                    if (task.times == 0)
                    {
                        m_timerTask.Remove(task);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A null callback adds nothing. For example, at time 10, adding a task with deltaTime 2 and
    /// times 3 fires it at 12, 14 and 16, and then it is removed.
    /// </summary>
    public TimerTask AddTimerTask(float deltaTime, UnityActionEx callback, object thisObject, int times = -1)
    {
        if (null == callback)
        {
            return null;
        }

        TimerTask task  = new TimerTask();
        task.deltaTime  = deltaTime;
        task.times      = times;
        task.thisObject = thisObject;

        task.CallBack = callback;
        task.nextActTime = Time.realtimeSinceStartup + deltaTime;
        m_timerTask.Add(task);
        return task;
    }

    public void ClearAll(object thisObject)
    {
        for (int i = m_timerTask.Count - 1; i >= 0; --i)
        {
            // object.Equals is used, so passing null clears every task that has a null owner.
            if (object.Equals(m_timerTask[i].thisObject, thisObject))
            {
                m_timerTask.RemoveAt(i);
            }
        }
    }

    public void StopTimer(TimerTask task)
    {
        m_timerTask.Remove(task);
    }

    void OnGamePause(EvtParam param)
    {
        stopTime = Time.realtimeSinceStartup;
        bPaused = true;
    }

    void EvtOnResume(EvtParam param)
    {
        // Keeps the remaining wait. A task due at 12, paused at 10 and resumed at 15 becomes due
        // at 17.
        float offset = Time.realtimeSinceStartup - stopTime;
        bPaused = false;
        for (int i = m_timerTask.Count - 1; i >= 0; --i)
        {
			m_timerTask[i].nextActTime += offset;
        }
    }
}

public class TimerTask
{
    public float        nextActTime;
    public float        deltaTime;
    public int          times = -1;
    
    public object       thisObject;
    
    public UnityActionEx CallBack;

    public void DoAct()
    {
        // The next time advances from the previous due time, not from now, and at most one firing
        // happens per Update.
        nextActTime += deltaTime;
        if (times > 0)
        {
            --times;
        }

        if (null != CallBack)
        {
            CallBack(thisObject);
        }
    }
}
