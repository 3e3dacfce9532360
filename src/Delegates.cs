/// <summary>
/// Callbacks handed between C#, Lua and the event bus.
/// </summary>
public delegate void UnityActionEx(object obj);

public delegate void UnityActionExWithTar(object target, UnityEngine.Transform trans);

public delegate void EventHandlerDelegate(EvtParam param);

/// <summary>
/// Lua handlers get their table (the target) first, since a Lua function has no bound self.
/// </summary>
public delegate void EventHandlerDelegate2Lua(object target, EvtParam param);
