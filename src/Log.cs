/*
 * Static wrappers that forward strings to Unity's error, info and warning logs; the XLua attribute
 * exposes them to Lua.
 */
using UnityEngine;
using XLua;
using Object = UnityEngine.Object;

[LuaCallCSharp(GenFlag.No)]
public class Log
{
    public static void Error(string s)
    {
        Debug.LogError(s);
    }
    public static void Infor(string s)
    {
        Debug.Log(s);
    }
    public static void Warning(string s)
    {
        Debug.LogWarning(s);
    }
}
