/*
 * Exercises the game's shared services from C# and from Lua: the event bus, typed messengers,
 * messages with MessageCenter, the repeating timer, delayed calls, saved values, file helpers, md5
 * helpers and QR textures. Each test reaches the services through the DDOLSingleton and Singleton
 * accessors. Time advances only through Host.Run and Host.Frame, so the order of registrations,
 * sends and frame steps decides what each assertion sees. Some tests call Host.Reset on the same
 * data path to act as a new run and check what survived on disk. Lua snippets return their values
 * as an array, and numbers are compared after conversion to double.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>Services: event bus, messengers, messages, timers, delays, storage, files, hashes, QR codes.</summary>
public class ServicesTests : GameTest
{
    /// <summary>
    /// Turns bytes into lowercase two-digit hex, the form the md5 helpers are compared against; for
    /// example bytes 0x0A and 0xFF give 0aff.
    /// </summary>
    static string Hex(byte[] b)
    {
        return string.Concat(b.Select(x => x.ToString("x2")));
    }

    // J06: C# handlers by key and by target, and an animation event reaching the bus.
    [Fact]
    public void J06_EventMgr_RegSendUnReg()
    {
        // Each handler carries an owner object, so it can be removed by owner through UnReg or
        // UnRegAll as well as by key.
        var bus = DDOLSingleton<EventMgr>.Instance;
        object a = new object(), b = new object();
        var got = new List<string>();
        // GetEvtKey("Hit") and the plain string "Hit" must name the same key, because the single
        // Send below reaches both handlers.
        bus.Reg(bus.GetEvtKey("Hit"), p => got.Add("a:" + p.data), a);
        bus.Reg("Hit", p => got.Add("b:" + p.data), b);
        bus.Reg("Other", p => got.Add("other"), a);
        // Handlers run in registration order, a then b, and each sees data 1.
        bus.Send("Hit", 1);
        Assert.Equal(new[] { "a:1", "b:1" }, got);

        got.Clear();
        // Trace of the sends below: after a leaves Hit, Hit 2 reaches only b; UnRegAll(b) leaves
        // Hit empty, so Hit 3 adds nothing; Other 0 still reaches a's handler; after UnRegByKey
        // the second Other adds nothing; a key with no handlers is ignored without throwing.
        bus.UnReg("Hit", a);
        bus.Send("Hit", 2);
        bus.UnRegAll(b);
        bus.Send("Hit", 3);
        bus.Send("Other", 0);
        bus.UnRegByKey("Other");
        bus.Send("Other", 0);
        bus.Send("Nobody", 0);
        Assert.Equal(new[] { "b:2", "other" }, got);

        // An animation clip's event calls SendEvent on the animated object.
        got.Clear();
        bus.Reg("Jump", p => got.Add("jump:" + p.data), a);
        // SendMessage finds the component's SendEvent method by name. The event arrives with no
        // data, so the handler records jump: with nothing after it.
        var anim = Go("Cat", typeof(AnimationEvent));
        anim.SendMessage("SendEvent", "Jump");
        Assert.Equal(new[] { "jump:" }, got);
    }

    // J06: Lua handlers get their table back; removal by table, by key and all at once.
    [Fact]
    public void J06_EventMgr_FromLua()
    {
        var fromLua = new List<object>();
        // This C# handler, owned by the test, records every LuaHit payload, including the sends
        // made after the Lua table was removed, so Lua removal drops only the table's own handler.
        DDOLSingleton<EventMgr>.Instance.Reg("LuaHit", p => fromLua.Add(p.data), this);
        // Only the first 'hi' send reaches the Lua handler, so t.n ends at 1 and t.last at 'hi'.
        // The table is kept in a global so a later C# send can be checked from Lua.
        var r = Lua(@"
            local t = { n = 0 }
            local function on(tar, p) tar.n = tar.n + 1; tar.last = p.data end
            CS.LuaCall.RegEvt('LuaHit', on, t)
            CS.LuaCall.SendEvt('LuaHit', 'hi')
            CS.LuaCall.UnRegEvt('LuaHit', t)
            CS.LuaCall.SendEvt('LuaHit', 'gone')
            CS.LuaCall.RegEvt('LuaHit', on, t)
            CS.LuaCall.RegEvt('LuaOther', on, t)
            CS.LuaCall.UnRegAll(t)
            CS.LuaCall.SendEvt('LuaHit', 'gone')
            CS.LuaCall.SendEvt('LuaOther', 'gone')
            CS.LuaCall.RegEvt('LuaKey', on, t)
            CS.LuaCall.UnRegEvtByKey('LuaKey')
            CS.LuaCall.SendEvt('LuaKey', 'gone')
            CS.LuaCall.RegEvt('Back', on, t)
            _G.evtTable = t
            return t.n, t.last");
        // Converting to double lets the Lua number be compared whatever numeric type it comes back
        // as.
        Assert.Equal(1.0, Convert.ToDouble(r[0]));
        Assert.Equal("hi", r[1]);
        Assert.Equal(new object[] { "hi", "gone", "gone" }, fromLua);

        // A send from C# reaches the Lua handler registered on Back, which stores 7 in the table's
        // last field.
        DDOLSingleton<EventMgr>.Instance.Send("Back", 7);
        Assert.Equal(7.0, Convert.ToDouble(Lua("return evtTable.last")[0]));
    }

    // Rule: a send calls the handlers registered when it starts, skipping those removed meanwhile.
    [Fact]
    public void J06_EventMgr_UnRegDuringSend()
    {
        var bus = DDOLSingleton<EventMgr>.Instance;
        object a = new object(), b = new object(), c = new object();
        var got = new List<string>();
        // During the first send, handler a removes itself, removes b and adds c. b was registered
        // when the send started but is removed meanwhile, so it is skipped. c was not registered
        // at the start, so it waits for the next send.
        bus.Reg("Tick", p => { got.Add("a"); bus.UnReg("Tick", a); bus.UnRegAll(b); bus.Reg("Tick", q => got.Add("c"), c); }, a);
        bus.Reg("Tick", p => got.Add("b"), b);
        bus.Send("Tick", null);
        Assert.Equal(new[] { "a" }, got);
        // On the second send only c is left, because a removed itself, so the list becomes a, c.
        bus.Send("Tick", null);
        Assert.Equal(new[] { "a", "c" }, got);

        // A handler clearing its whole key mid-send stops the rest too.
        got.Clear();
        // x runs first and clears the whole key, so y is skipped even though it was registered
        // when the send started.
        bus.Reg("Key", p => { got.Add("x"); bus.UnRegByKey("Key"); }, a);
        bus.Reg("Key", p => got.Add("y"), b);
        bus.Send("Key", null);
        Assert.Equal(new[] { "x" }, got);
    }

    // J07: listeners, typed broadcasts, return values, LuaMessenger from Lua and MessengerBehaviour.
    [Fact]
    public void J07_Messenger_Broadcasts()
    {
        var got = new List<string>();
        Action plain = () => got.Add("plain");
        // After the listener is removed, the second argument-free broadcast finds no listener and
        // does not throw, so plain appears only once.
        Messenger.AddListener("J07.plain", plain);
        Messenger.Broadcast("J07.plain");
        Messenger.RemoveListener("J07.plain", plain);
        Messenger.Broadcast("J07.plain");
        Assert.Equal(new[] { "plain" }, got);

        // One event can hold several value-returning listeners. The broadcast passes each result
        // to the callback in registration order: with 5, x * x gives 25 and x + 1 gives 6.
        Messenger<int>.AddListener<int>("J07.square", x => x * x);
        Messenger<int>.AddListener<int>("J07.square", x => x + 1);
        var results = new List<int>();
        Messenger<int>.Broadcast<int>("J07.square", 5, results.Add);
        Assert.Equal(new[] { 25, 6 }, results);
        // A no-argument listener returns a string, and its result reaches got.Add, so cat ends up
        // last.
        Messenger.AddListener("J07.name", () => "cat");
        Messenger.Broadcast<string>("J07.name", got.Add);
        Assert.Equal("cat", got.Last());

        var ints = new List<int>();
        // A C# int listener on the same event hears both Lua broadcasts, 4 and 10. The Lua
        // listener is removed in between, so it sums only the 4.
        Messenger<int>.AddListener("J07.lua", ints.Add);
        var r = Lua(@"
            local sum = 0
            local f = function(v) sum = sum + v end
            CS.LuaMessenger.AddListenerWithInt('J07.lua', f)
            CS.LuaMessenger.BroadcastWithInt('J07.lua', 4)
            CS.LuaMessenger.RemoveListenerWithInt('J07.lua', f)
            CS.LuaMessenger.BroadcastWithInt('J07.lua', 10)
            local s = ''
            CS.LuaMessenger.AddListenerWithString('J07.luas', function(v) s = s .. v end)
            CS.LuaMessenger.Broadcast('J07.luas', 'ab')
            return sum, s");
        Assert.Equal(4.0, Convert.ToDouble(r[0]));
        Assert.Equal("ab", r[1]);
        Assert.Equal(new[] { 4, 10 }, ints);

        var mbGo = Go("Sender", typeof(MessengerBehaviour));
        var mb = mbGo.GetComponent<MessengerBehaviour>();
        // These stored fields are the defaults that the broadcast calls below use when they get no
        // explicit argument.
        mb.eventType = "J07.mb";
        mb.stringArg = "hello";
        mb.doubleArg = 2.5;
        var strs = new List<string>();
        var dbls = new List<double>();
        Messenger<string>.AddListener("J07.mb", strs.Add);
        Messenger<string>.AddListener("J07.other", strs.Add);
        Messenger<double>.AddListener("J07.mbd", dbls.Add);
        // Trace: BroadcastWithString sends stringArg on eventType; Broadcast("direct") sends its
        // own argument on eventType; BroadcastWithString("J07.other") sends stringArg on the given
        // event; after eventType changes, BroadcastWithDouble sends 2.5 on J07.mbd.
        mb.BroadcastWithString();
        mb.Broadcast("direct");
        mb.BroadcastWithString("J07.other");
        mb.eventType = "J07.mbd";
        mb.BroadcastWithDouble();
        Assert.Equal(new[] { "hello", "direct", "hello" }, strs);
        Assert.Equal(new[] { 2.5 }, dbls);
    }

    // Rule: REQUIRE_LISTENER throws without listeners; one event keeps one signature.
    [Fact]
    public void J07_Messenger_RequireListenerAndSignature()
    {
        // With REQUIRE_LISTENER, an event with no listener throws BroadcastException in both the
        // plain and the typed form. DONT_REQUIRE_LISTENER passes silently.
        Assert.Throws<BroadcastException>(() => Messenger.Broadcast("J07.none", MessengerMode.REQUIRE_LISTENER));
        Assert.Throws<BroadcastException>(() => Messenger<int>.Broadcast("J07.none", 1, MessengerMode.REQUIRE_LISTENER));
        Messenger.Broadcast("J07.none", MessengerMode.DONT_REQUIRE_LISTENER);

        int n = 0;
        Action h = () => n++;
        Messenger.AddListener("J07.sig", h);
        Messenger.Broadcast("J07.sig", MessengerMode.REQUIRE_LISTENER);
        Assert.Equal(1, n);
        // While h is attached, J07.sig is bound to the no-argument, no-return shape. Adding a
        // string listener or a value-returning listener therefore throws ListenerException.
        Assert.Throws<ListenerException>(() => Messenger<string>.AddListener("J07.sig", s => { n++; }));
        Assert.Throws<ListenerException>(() => Messenger.AddListener("J07.sig", () => 1));
        // The last listener removed: the event has no listener again.
        Messenger.RemoveListener("J07.sig", h);
        Assert.Throws<BroadcastException>(() => Messenger.Broadcast("J07.sig", MessengerMode.REQUIRE_LISTENER));
        // Once the event is empty it takes a new signature, and n goes from 1 to 11 through the
        // string listener.
        Messenger<string>.AddListener("J07.sig", s => { n += 10; });
        Messenger<string>.Broadcast("J07.sig", "x", MessengerMode.REQUIRE_LISTENER);
        Assert.Equal(11, n);
    }

    // J08: data, copies, enumeration, and Send to the MessageCenter listeners of its name.
    [Fact]
    public void J08_Message_DataCopyAndSend()
    {
        var sender = new object();
        // After the name, sender and content come any number of dictionaries, merged in order, so
        // the later b (3) overrides the earlier one (2). A non-dictionary argument is logged and
        // adds no entries.
        var m = new Message("J08.load", sender, "body",
            new Dictionary<string, object> { { "a", 1 }, { "b", 2 } },
            new Dictionary<string, object> { { "b", 3 } },
            "not a dictionary");
        Assert.True(Logged("Message dicParam Type Is Not Dictionary"));
        Assert.Equal(1, m["a"]);
        Assert.Equal(3, m["b"]);
        // A missing key reads as null rather than throwing.
        Assert.Null(m["missing"]);

        // The copy has its own entries: adding c and removing a there leaves m unchanged, and
        // setting m's a to 5 does not reach the copy. The sender is the same reference in both.
        var copy = new Message(m);
        copy.Add("c", 4);
        copy.Remove("a");
        m["a"] = 5;
        // Sorting keeps the check independent of enumeration order.
        Assert.Equal(new[] { "a=5", "b=3" }, m.Select(kv => kv.Key + "=" + kv.Value).OrderBy(s => s));
        Assert.Equal(new[] { "b=3", "c=4" }, copy.Select(kv => kv.Key + "=" + kv.Value).OrderBy(s => s));
        Assert.Same(sender, copy.Sender);
        Assert.Equal("body", copy.Content);
        // A message built from only a name and a sender has no entries.
        Assert.Empty(new Message("J08.empty", null));

        var got = new List<Message>();
        Action<Message> l = got.Add;
        // Listeners are keyed by message name. m reaches l once, a message with another name does
        // not, and after removal m's second send is not recorded.
        Singleton<MessageCenter>.Instance.AddListener("J08.load", l);
        m.Send();
        new Message("J08.other", null).Send();
        Singleton<MessageCenter>.Instance.RemoveListener("J08.load", l);
        m.Send();
        Assert.Equal(new[] { m }, got);
    }

    // J09: a task fires every deltaTime of real time; stopped and cleared tasks don't; Lua too.
    [Fact]
    public void J09_Timer_RepeatsAndStops()
    {
        var timer = DDOLSingleton<Timer>.Instance;
        object owner = new object();
        int every = 0, stopped = 0, cleared = 0;
        timer.AddTimerTask(0.5f, o => every++, this);
        var task = timer.AddTimerTask(0.5f, o => stopped++, this);
        timer.AddTimerTask(0.5f, o => cleared++, owner);
        // A null callback returns null instead of a task.
        Assert.Null(timer.AddTimerTask(0.5f, null, this));
        Time.timeScale = 0f;   // real time: the time scale does not matter
        // Running 0.75 s in 0.25 s steps passes the first due time of 0.5, so every has fired
        // once.
        Host.Run(0.75f, 0.25f);
        Assert.Equal(1, every);
        // Stopping one task and clearing owner's tasks leaves only every, which fires twice more
        // in the next second and reaches 3 while the others stay at 1.
        timer.StopTimer(task);
        timer.ClearAll(owner);
        Host.Run(1f, 0.25f);
        Assert.Equal(new[] { 3, 1, 1 }, new[] { every, stopped, cleared });
        timer.AddTimerTask(0.5f, o => cleared += 10, owner);
        // This callback clears every timer owned by this, including itself and every, so every
        // gains just one more call. The new owner task still adds 10 once, so cleared reaches 11.
        timer.AddTimerTask(0.5f, o => timer.ClearAll(this), this);
        Host.Run(0.75f, 0.25f); // the callback stops its own timers; the others still run
        Assert.Equal(new[] { 4, 11 }, new[] { every, cleared });

        // Lua timers take an owner string and a repeat count, with -1 meaning forever. The stopped
        // timer never adds 100, and clearing the lua owner after one tick leaves ticks at 1.
        Lua(@"
            ticks = 0
            local keep = CS.LuaCall.AddTimer(0.5, function(o) ticks = ticks + 1 end, 'lua', -1)
            local stop = CS.LuaCall.AddTimer(0.5, function(o) ticks = ticks + 100 end, 'lua2', -1)
            CS.LuaCall.StopTimer(stop)
            _G.keepOwner = 'lua'");
        Host.Run(0.75f, 0.25f);
        Lua("CS.LuaCall.ClearTimer(keepOwner)");
        Host.Run(1f, 0.25f);
        Assert.Equal(1.0, Convert.ToDouble(Lua("return ticks")[0]));
    }

    // Rule: repeat counts (n calls, 0 = once, -1 = forever) and pause/resume keeping the remaining wait.
    [Fact]
    public void J09_Timer_CountsAndPause()
    {
        var timer = DDOLSingleton<Timer>.Instance;
        int three = 0, once = 0, ever = 0;
        string owner = null;
        // The callback receives the owner given at registration, here the string three, cast back
        // to string.
        timer.AddTimerTask(0.5f, o => { three++; owner = (string)o; }, "three", 3);
        timer.AddTimerTask(0.5f, o => once++, this, 0);
        timer.AddTimerTask(0.5f, o => ever++, this, -1);
        Host.Run(0.5f, 0.25f);
        Assert.Equal(0, three);   // due at 0.5: fires once time has passed it
        // Running on to 4.5: the count-3 task stops after three calls, count 0 fires once, and -1
        // fires for each due time from 0.5 to 4.0 that has passed, which is 8 times.
        Host.Run(4f, 0.25f);
        Assert.Equal(new[] { 3, 1, 8 }, new[] { three, once, ever });
        Assert.Equal("three", owner);

        timer.ClearAll(this);
        int n = 0;
        timer.AddTimerTask(1f, o => n++, this);   // at 4.5, due at 5.5
        Host.Run(0.5f, 0.25f);
        // The timer follows EvtOnPause and EvtOnResume on the event bus, sent here once through
        // LuaCall and once directly; no call happens during the two paused seconds.
        LuaCall.SendEvt("EvtOnPause", null);      // at 5.0, 0.5 s left
        Host.Run(2f, 0.25f);
        Assert.Equal(0, n);
        DDOLSingleton<EventMgr>.Instance.Send("EvtOnResume", null);   // at 7.0: now due at 7.5
        Host.Run(0.5f, 0.25f);
        Assert.Equal(0, n);
        // One more 0.25 s frame moves past 7.5, so the resumed task fires exactly now.
        Host.Frame(0.25f);
        Assert.Equal(1, n);
    }

    // J10: delayed calls through RunEnv (scaled time), LuaCall, DOTween, and the coroutine controller.
    [Fact]
    public void J10_Delays()
    {
        var root = new GameObject("RunEnv");
        new GameObject("MainCamera", typeof(Camera)).transform.SetParent(root.transform);
        root.AddComponent<RunEnv>();
        var got = new List<string>();
        // The 0.5 s call with a null action is accepted without throwing.
        RunEnv.Instance.DelayCall(1f, () => got.Add("env"));
        RunEnv.Instance.DelayCall(0.5f, null);
        Lua("CS.LuaCall.DelayCall(0.5, function() CS.UnityEngine.Debug.Log('lua delay done') end)");
        DoTw.DelayCall(0.5f, () => got.Add("tw"));
        // A count of 3 makes the action run three times, 0.25 s apart.
        DoTw.LoopCall(0.25f, () => got.Add("loop"), 3);
        // Running to 0.375 in 0.125 s steps: the first loop call at 0.25 has happened, but none of
        // the 0.5 s delays have.
        Host.Run(0.375f, 0.125f);
        Assert.Equal(new[] { "loop" }, got);
        Assert.False(Logged("lua delay done"));
        // Running to 0.625: the second loop call, the tween delay and the Lua delay have all
        // fired. The sort avoids depending on their order.
        Host.Run(0.25f, 0.125f);
        Assert.True(Logged("lua delay done"));
        Assert.Equal(new[] { "loop", "loop", "tw" }, got.OrderBy(s => s));
        Time.timeScale = 0.5f;   // at 0.625: 0.375 s of game time left, 0.75 s of frames
        // At half speed, 0.625 s of frames adds 0.3125 s of game time, 0.9375 in total, so env is
        // still pending while the third loop call has come.
        Host.Run(0.625f, 0.125f);
        Assert.Equal(3, got.Count(s => s == "loop"));
        Assert.DoesNotContain("env", got);
        // Another 0.25 s of frames adds 0.125 s of game time, 1.0625 in total, which is past the 1
        // s delay. The loop stays at three calls.
        Host.Run(0.25f, 0.125f);
        Assert.Equal(3, got.Count(s => s == "loop"));
        Assert.Equal("env", got.Last());

        // StartAliveCor starts nothing in this code, so stopping is a no-op, twice.
        var cc = DDOLSingleton<CoroutineController>.Instance;
        cc.StartAliveCor();
        cc.StopAliveCor();
        cc.StopAliveCor();
        // The coroutine controller shares its GameObject with the Timer singleton.
        Assert.Same(DDOLSingleton<Timer>.Instance.gameObject, cc.gameObject);
    }

    // J11: values kept in the data folder survive a restart of the engine.
    [Fact]
    public void J11_LocalStorage_KeptAcrossRuns()
    {
        // Values are written both from Lua, through LuaCall and the LocalStorage instance, and
        // from C#, and all must come back after Host.Reset.
        Lua("CS.LuaCall.PlayerPrefsSetInt('stars', 3); CS.LocalStorage.Instance:SetString('name', 'Mia')");
        Singleton<LocalStorage>.Instance.SetFloat("volume", 0.75f);
        Singleton<LocalStorage>.Instance.SetInt("level", 4);
        Host.Reset();   // same DataPath: a new run of the game
        // A key that was never set reads as 0 from Lua, and as an empty string or 0 from the C#
        // getters below.
        var r = Lua("return CS.LuaCall.PlayerPrefsGetInt('stars'), CS.LuaCall.PlayerPrefsGetInt('none')");
        Assert.Equal(3.0, Convert.ToDouble(r[0]));
        Assert.Equal(0.0, Convert.ToDouble(r[1]));
        var ls = Singleton<LocalStorage>.Instance;
        Assert.Equal("Mia", ls.GetString("name"));
        Assert.Equal(0.75f, ls.GetFloat("volume"));
        Assert.Equal(4, ls.GetInt("level"));
        Assert.Equal("", ls.GetString("none"));
        Assert.Equal(0f, ls.GetFloat("none"));
    }

    // J12: the settings switch saves AnimSwitch; the intro camera reads it on the next start.
    [Fact]
    public void J12_Switch_SavesAndCameraObeys()
    {
        GameObject open = new GameObject("Open"), close = new GameObject("Close");
        // The switch gets a 2D collider. The open and close icons are plain objects whose active
        // flags show the switch state.
        var sw = Go("Switch", typeof(BoxCollider2D)).AddComponent<Switch>();
        sw.OpenIcon = open;
        sw.CloseIcon = close;
        var cam = Go("Camera", typeof(Animator), typeof(CameraAnimationControl));
        // With no saved file, the first frame saves true and the camera's Animator stays enabled.
        Host.Frame();
        Assert.Contains("true", FileUtils.LoadFile(Application.persistentDataPath, "AnimatonSwitchFile"));
        Assert.True(cam.GetComponent<Animator>().enabled);

        // A mouse release switches it off: the close icon shows, the open icon hides, and false is
        // saved.
        sw.gameObject.SendMessage("OnMouseUp");
        Assert.False(open.activeSelf);
        Assert.True(close.activeSelf);
        Assert.Contains("false", FileUtils.LoadFile(Application.persistentDataPath, "AnimatonSwitchFile"));

        Host.Reset();   // next run, same saved file
        cam = Go("Camera", typeof(Animator), typeof(CameraAnimationControl));
        open = new GameObject("Open");
        close = new GameObject("Close");
        sw = Go("Switch").AddComponent<Switch>();
        sw.OpenIcon = open;
        sw.CloseIcon = close;
        // On start the camera reads the saved false and disables its Animator without removing it,
        // and the switch shows its close icon.
        Host.Frame();
        Assert.False(cam.GetComponent<Animator>().enabled);
        Assert.NotNull(cam.GetComponent<Animator>());
        Assert.True(close.activeSelf);
        // Toggling again brings back the open icon and saves true.
        sw.gameObject.SendMessage("OnMouseUp");
        Assert.True(open.activeSelf);
        Assert.Contains("true", FileUtils.LoadFile(Application.persistentDataPath, "AnimatonSwitchFile"));
    }

    // Rule: a missing file loads as null, an empty one as ""; saving replaces; lines are joined.
    [Fact]
    public void J12_FileUtils_MissingAndOverwrite()
    {
        string dir = Application.persistentDataPath;
        // A missing file and a missing folder both give null rather than an exception.
        Assert.Null(FileUtils.LoadFile(dir, "none.json"));
        Assert.Null(FileUtils.LoadFile(Path.Combine(dir, "no-folder"), "none.json"));
        FileUtils.SaveFile(dir, "f.txt", "a long first text");
        // The second text is shorter than the first, yet the file holds only it plus a trailing
        // newline, so saving replaces the whole content.
        FileUtils.SaveFile(dir, "f.txt", "{\"a\":\n1}");
        Assert.Equal("{\"a\":\n1}" + Environment.NewLine, File.ReadAllText(Path.Combine(dir, "f.txt")));
        // Loading joins the lines with no separator, so the embedded newline disappears and the
        // two lines become one.
        Assert.Equal("{\"a\":1}", FileUtils.LoadFile(dir, "f.txt"));
        File.WriteAllText(Path.Combine(dir, "empty.txt"), "");
        // An existing empty file gives an empty string, unlike a missing file.
        Assert.Equal("", FileUtils.LoadFile(dir, "empty.txt"));
    }

    // J13: every md5 helper agrees with System.Security.Cryptography; bundle hashes prefer the file.
    [Fact]
    public void J13_Hashes()
    {
        // Non-ASCII text checks that every helper hashes the UTF-8 bytes.
        string text = "héllo, 世界";
        string want = Hex(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        Assert.Equal(want, Util.md5(text));
        Assert.Equal(want, LuaCall.md5(text));
        Assert.Equal(Hex(MD5.HashData(new byte[0])), Util.md5(""));

        string path = Path.Combine(PathHelper.AppHotfixResPath, "pack.bundle");
        // 5000 bytes, each i * 7 wrapped to a byte, give the file varied content.
        var bytes = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
        File.WriteAllBytes(path, bytes);
        string fileWant = Hex(MD5.HashData(bytes));
        Assert.Equal(fileWant, Util.md5file(path));
        Assert.Equal(fileWant, MD5Helper.FileMD5(path));
        var r = Lua("return CS.LuaCall.md5('abc'), CS.LuaCall.md5file(CS.PathHelper.AppHotfixResPath .. '/pack.bundle')");
        Assert.Equal(Hex(MD5.HashData(Encoding.UTF8.GetBytes("abc"))), r[0]);
        Assert.Equal(fileWant, r[1]);
        // A missing file raises a plain Exception whose message starts with the helper's prefix.
        var ex = Assert.Throws<Exception>(() => Util.md5file(path + ".missing"));
        Assert.StartsWith("md5file() fail,error:", ex.Message);

        // pack.bundle exists in the hotfix folder, so its real file hash wins over the config's
        // old value. other.bundle has no file and falls back to its shipped value, and a bundle
        // found in neither gives an empty string.
        var config = VersionConfig.Parse("{\"FileInfoDict\":{\"pack.bundle\":{\"MD5\":\"old\"},\"other.bundle\":{\"MD5\":\"shipped\"}}}");
        Assert.Equal(fileWant, MD5Helper.GetBundleMD5(config, "pack.bundle"));
        Assert.Equal("shipped", MD5Helper.GetBundleMD5(config, "other.bundle"));
        Assert.Equal("", MD5Helper.GetBundleMD5(config, "unknown.bundle"));
    }

    // J14: the QR texture decodes back to the text with ZXing's reader.
    [Fact]
    public void J14_QRCode_Decodes()
    {
        const string text = "https://example.com/游戏?id=42";
        Texture2D tex = Util.GetQRCode(text, 256, 256);
        Assert.Equal(256, tex.width);
        var px = tex.GetPixels32();
        var gray = new byte[px.Length];
        // Texture rows run bottom-up; the reader wants them top-down.
        for (int y = 0; y < 256; y++)
            for (int x = 0; x < 256; x++)
                gray[(255 - y) * 256 + x] = px[y * 256 + x].r;
        // At least one black pixel shows that the code was drawn.
        Assert.Contains(gray, g => g == 0);
        // Only the red channel is used, as the gray level of each pixel.
        var source = new ZXing.RGBLuminanceSource(gray, 256, 256, ZXing.RGBLuminanceSource.BitmapFormat.Gray8);
        var reader = new ZXing.BarcodeReaderGeneric();
        reader.Options.PossibleFormats = new[] { ZXing.BarcodeFormat.QR_CODE };
        // The reader is limited to QR codes, and the decoded text must match in full, including
        // its non-ASCII part.
        var result = reader.Decode(source);
        Assert.NotNull(result);
        Assert.Equal(text, result.Text);
    }
}
