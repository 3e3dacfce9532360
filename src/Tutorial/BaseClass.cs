/*
 * Exposes a static field and method plus an instance property and method that log their values;
 * LuaCallCSharp marks the type for xLua so that Lua scripts can call it.
 */
using XLua;
using System;
using UnityEngine;

namespace Tutorial {
    [LuaCallCSharp]
    public class BaseClass {
        public static int BSF = 1;//定义静态成员
        public static void BSFunc() {
            Debug.Log("Derived Static Func, BSF = " + BSF);
        }
        public void BMFunc() {
            Debug.Log("Derived Member Func, BMF = " + BMF);
        }
        public int BMF { get; set; }
    }
}
