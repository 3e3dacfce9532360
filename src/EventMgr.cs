using System.Collections.Generic;

/// <summary>
/// Event bus: handlers are kept per key together with the object that registered them, so they can
/// be removed by key, by target, or both.
/// </summary>
public class EventMgr : DDOLSingleton<EventMgr>
{
    private readonly Dictionary<string, List<EvtData>> handlers = new Dictionary<string, List<EvtData>>();

    public string GetEvtKey(string name)
    {
        return name;
    }

    public void Reg(string key, EventHandlerDelegate handler, object target)
    {
        Add(key, new EvtData { target = target, handler = handler });
    }

    public void Reg(string key, EventHandlerDelegate2Lua handler, object target)
    {
        Add(key, new EvtData { target = target, luaHandler = handler });
    }

    private void Add(string key, EvtData data)
    {
        if (!handlers.TryGetValue(key, out var list))
            handlers[key] = list = new List<EvtData>();
        list.Add(data);
    }

    /// <summary>
    /// Calls the handlers registered when the send starts; one removed meanwhile is skipped.
    /// </summary>
    public void Send(string key, object data)
    {
        if (!handlers.TryGetValue(key, out var list))
            return;
        var param = new EvtParam { data = data };
        foreach (var evt in list.ToArray())
        {
            if (!handlers.TryGetValue(key, out var now) || !now.Contains(evt))
                continue;
            if (evt.handler != null)
                evt.handler(param);
            else
                evt.luaHandler?.Invoke(evt.target, param);
        }
    }

    public void UnReg(string key, object target)
    {
        if (handlers.TryGetValue(key, out var list))
            list.RemoveAll(e => Equals(e.target, target));
    }

    public void UnRegByKey(string key)
    {
        handlers.Remove(key);
    }

    public void UnRegAll(object target)
    {
        foreach (var list in handlers.Values)
            list.RemoveAll(e => Equals(e.target, target));
    }
}
