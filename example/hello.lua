-- A small boot script: a tip, a timer that ticks three times, and one event sent to itself.
CS.UiMgr.ShowTip("Hello from Lua!", 0)

local ticks = 0
CS.LuaCall.AddTimer(1, function(obj)
    ticks = ticks + 1
    CS.UnityEngine.Debug.Log("hello.lua timer tick " .. ticks)
end, "hello", 3)

CS.LuaCall.RegEvt("Hello", function(target, param)
    CS.UnityEngine.Debug.Log("hello.lua got event Hello: " .. tostring(param.data))
end, "hello")
CS.LuaCall.SendEvt("Hello", "sent by hello.lua")
