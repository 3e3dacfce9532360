/*
 * Lua-visible record pairing a fish transform with whether catching succeeded.
 */
using UnityEngine;
using XLua;

[LuaCallCSharp]
public class CatchInfo
{
	public Transform fish;
	public bool catchSuc;
}
