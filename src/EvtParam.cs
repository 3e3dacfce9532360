/*
 * Plain data holders for an event's payload and its registered handlers.
 */
using XLua;


[LuaCallCSharp(GenFlag.No)]
public class EvtParam
{
    public object data;
}

public class EvtData
{
	public object target;
	public EventHandlerDelegate handler;
	public EventHandlerDelegate2Lua luaHandler;
}
