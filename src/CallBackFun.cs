/*
 * Wraps a click callback, either without arguments or taking an object, that can be set to fire
 * only once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

//点击回调
public class CallBackFun
{
    public UnityEngine.Events.UnityAction Fun;
    public UnityActionEx FunEx;
    public bool Once;
    public CallBackFun(UnityEngine.Events.UnityAction act,bool once)
    {
        Fun = act;
        Once = once;
    }
    public CallBackFun(UnityActionEx act,bool once)
    {
        FunEx = act;
        Once = once;
    }
    /// <summary>
    /// Runs whichever delegate is set and passes obj only to FunEx; when Once is set, both are
    /// cleared, so any later call does nothing.
    /// </summary>
    public void Call(object obj = null)
    {
        if(Fun != null)
        {
            Fun();
        }
        if(FunEx != null)
        {
            FunEx(obj);
        }
        if(Once)
        {
            Fun = null;
            FunEx = null;
        }
    }
}
