/*
 * Gives each assigned TakeShower an action that logs an error-level message once that target has
 * been hit enough times.
 */
using UnityEngine;
using UnityEngine.Events;


public class DemoTest : MonoBehaviour
{
    public TakeShower ts1;
    public TakeShower ts2;

    void Start()
    {
        if (ts1)
        {
            ts1.SetAction((() => { Debug.LogError("1号小鸭子被浇透啦！"); }));
        }


        if (ts2)
        {
            ts2.SetAction((() => { Debug.LogError("2号小鸭子被浇透啦！"); }));
        }
    }
}
