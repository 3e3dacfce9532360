/*
 * Exercises the game's download queue, bundle updater, object pool, audio manager, analytics
 * component, path helpers and async task types end to end on the GameTest engine host. The
 * download tests start a local HTTP server that serves byte bodies by path, records every request
 * path and the peak number of requests in progress, and points RunEnv.UpdateUrl at itself until
 * disposed. Each test then drives frames with Until, Host.Frame or Host.Run so that queued
 * callbacks, coroutines and awaited continuations get to run. It then asserts on callback order,
 * the files written, the server's hit list and the host's log. Helpers build MD5 hex strings, pack
 * paths and Version.txt manifests, register sound assets and simulate clicks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class DownloadPoolAudioTests : GameTest
{
    /// <summary>
    /// Counts OnUnspawn calls. Nothing in this class calls the method, so the count rises only when
    /// it is invoked by name from outside. The pool tests require exactly 1 after each unspawn.
    /// </summary>
    public class PoolProbe : MonoBehaviour
    {
        public int unspawned;

        void OnUnspawn()
        {
            unspawned++;
        }
    }

    /// <summary>An update server on 127.0.0.1 serving Files by path; it records every request.</summary>
    sealed class Server : IDisposable
    {
        /// <summary>
        /// Response bodies keyed by request path without the leading slash, such as "a.txt". Put
        /// and Serve lock this dictionary because Serve runs on thread-pool tasks.
        /// </summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        /// <summary>
        /// Request paths in arrival order. The list is also the lock that guards busy and MaxBusy.
        /// </summary>
        public readonly List<string> Hits = new List<string>();
        public readonly string Url;
        /// <summary>
        /// Highest number of requests served at the same moment. A value of 1 means the client
        /// never had two downloads in flight.
        /// </summary>
        public int MaxBusy;
        int busy;
        readonly HttpListener listener = new HttpListener();

        public Server()
        {
            // Port 0 lets the OS pick a free loopback port, which is released so HttpListener can
            // bind the same number. HttpListener requires the prefix to end with "/".
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            // The accept loop runs in the background, so the constructor returns once the listener
            // has started.
            Task.Run(Loop);
            // Makes the code under test use this server as its update base URL. Dispose sets it
            // back to an empty string.
            RunEnv.UpdateUrl = Url;
        }

        public void Put(string path, string text)
        {
            lock (Files) Files[path] = Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// Accepts requests until GetContextAsync throws, which happens once Dispose closes the
        /// listener. Each request is served on its own task, so overlapping requests would really
        /// overlap and raise MaxBusy.
        /// </summary>
        async Task Loop()
        {
            while (true)
            {
                HttpListenerContext c;
                try { c = await listener.GetContextAsync(); } catch { return; }
                _ = Task.Run(() => Serve(c));
            }
        }

        void Serve(HttpListenerContext c)
        {
            // "/a.txt" becomes "a.txt", matching the keys that Put stores.
            string path = c.Request.Url.AbsolutePath.TrimStart('/');
            // busy is counted before the 20 ms delay, so any second request that arrives inside
            // that window pushes MaxBusy above 1.
            lock (Hits) { Hits.Add(path); MaxBusy = Math.Max(MaxBusy, ++busy); }
            Thread.Sleep(20); // overlapping requests would show in MaxBusy
            byte[] body;
            lock (Files) Files.TryGetValue(path, out body);
            lock (Hits) busy--;
            // An unknown path gets a 404 with an empty body, which the loader tests expect to be
            // reported as NetError.
            c.Response.StatusCode = body == null ? 404 : 200;
            if (body != null) c.Response.OutputStream.Write(body, 0, body.Length);
            c.Response.Close();
        }

        public void Dispose()
        {
            // Closing the listener makes GetContextAsync throw, which ends Loop.
            listener.Close();
            RunEnv.UpdateUrl = "";
        }
    }

    /// <summary>Runs frames (whose synchronisation context resumes the loader) until done, for 10 s at most.</summary>
    static void Until(Func<bool> done)
    {
        // One frame runs before the first check so that work the test has just queued can start.
        // The 10 s limit fails the test through Assert instead of letting it hang.
        var sw = Stopwatch.StartNew();
        Host.Frame();
        while (!done())
        {
            Assert.True(sw.Elapsed.TotalSeconds < 10, "timed out");
            // The short sleep gives the server and download threads time between frames.
            Thread.Sleep(2);
            Host.Frame();
        }
    }

    static string Md5(string text)
    {
        // Convert.ToHexString yields uppercase hex. The first loader test passes the hash
        // lowercased and the second passes it uppercase, so the checksum comparison must accept
        // both cases.
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
    }

    static string Pack(string pack)
    {
        // Server-side folder of a pack under the current platform's StreamingAssets. The trailing
        // slash lets a file name be appended, as in Pack("Hall") + "Version.txt".
        return RunEnv.PlatformName + "/StreamingAssets/" + pack + "/";
    }

    /// <summary>
    /// Builds a manifest from alternating name and MD5 arguments: Version("a.bundle", h) gives
    /// {"FileInfoDict": {"a.bundle": {"MD5": "h"}}}. An odd number of arguments throws
    /// IndexOutOfRangeException at the last name.
    /// </summary>
    static string Version(params string[] nameAndMd5)
    {
        var files = new List<string>();
        for (int i = 0; i < nameAndMd5.Length; i += 2)
            files.Add("\"" + nameAndMd5[i] + "\": {\"MD5\": \"" + nameAndMd5[i + 1] + "\"}");
        return "{\"FileInfoDict\": {" + string.Join(", ", files) + "}}";
    }

    [Fact]
    public void J15_HttpLoader_QueuesOneAtATimeChecksAndSaves_VerUpdaterLogsVersion()
    {
        using var web = new Server();
        web.Put("a.txt", "alpha");
        web.Put("b.txt", "beta");
        web.Put(Pack("Hall") + "Version.txt", "1.0.7");
        var got = new List<string>();
        string save = Path.Combine(Host.DataPath, "dl", "a.txt");
        var loader = Singleton<HttpLoader>.Instance;
        Host.Frame();
        // This request carries a checksum and a save path, so its body is verified and written to
        // dl/a.txt. The next request has neither and only reports its content.
        loader.AsyncRequest(web.Url + "/a.txt", Md5("alpha").ToLowerInvariant(), save, m => got.Add(m["Status"] + " " + m["Content"]));
        loader.AsyncRequest(web.Url + "/b.txt", null, null, m => got.Add(m["Status"] + " " + m["Content"]));
        RunEnv.LuaEnv.Global.Set("ver", Go("ver", typeof(VerUpdater)).GetComponent<VerUpdater>());
        Lua("ver:StartCheck('Hall')");

        // The version check is queued last, so waiting for its log line also waits for both direct
        // requests.
        Until(() => Logged("Version.txt = > 1.0.7"));
        Assert.Equal(new[] { "Ok alpha", "Ok beta" }, got);
        Assert.Equal("alpha", File.ReadAllText(save));
        Assert.Equal(new[] { "a.txt", "b.txt", Pack("Hall") + "Version.txt" }, web.Hits);
        // Every request holds the server for 20 ms. A peak of 1 therefore shows that the loader
        // never started a request before the previous one had finished.
        Assert.Equal(1, web.MaxBusy);
    }

    [Fact]
    public void J15_HttpLoader_BadMd5AndFailedDownloadLeaveNoFile_QueueGoesOn()
    {
        using var web = new Server();
        web.Put("a.txt", "alpha");
        string bad = Path.Combine(Host.DataPath, "bad.txt"), gone = Path.Combine(Host.DataPath, "gone.txt");
        string good = Path.Combine(Host.DataPath, "good.txt");
        var codes = new List<object>();
        var loader = Singleton<HttpLoader>.Instance;
        Host.Frame();
        // The expected hash is that of "other", so this body fails the check, and neither bad.txt
        // nor bad.txt.tmp may be left behind.
        loader.AsyncRequest(web.Url + "/a.txt", Md5("other"), bad, m => codes.Add(m["Status"]));
        // missing.txt is not in Files, so the server answers 404 and nothing may be saved to
        // gone.txt.
        loader.AsyncRequest(web.Url + "/missing.txt", null, gone, m => codes.Add(m["Status"]));
        // This request is queued behind two failures and must still complete, which shows that
        // errors do not stall the queue.
        loader.AsyncRequest(web.Url + "/a.txt", Md5("alpha"), good, m => codes.Add(m["Status"]));

        Until(() => codes.Count == 3);
        Assert.Equal(new object[] { HttpLoaderCode.Md5Error, HttpLoaderCode.NetError, HttpLoaderCode.Ok }, codes);
        Assert.False(File.Exists(bad) || File.Exists(bad + ".tmp") || File.Exists(gone));
        Assert.Equal("alpha", File.ReadAllText(good));
    }

    [Fact]
    public void J16_StartUpdateBundle_FetchesChangedFilesThenSucceeds()
    {
        using var web = new Server();
        // The local copy of the pack is under AppResPath, while updated files are expected under
        // AppHotfixResPath.
        string local = Path.Combine(PathHelper.AppResPath, "Hall");
        Directory.CreateDirectory(local);
        // Locally a.bundle has the hash of "a1" and b.bundle that of "b". Remotely a changes, b
        // stays and c is new, so only a.bundle and c.bundle should be fetched.
        File.WriteAllText(Path.Combine(local, "Version.txt"), Version("a.bundle", Md5("a1"), "b.bundle", Md5("b")));
        web.Put(Pack("Hall") + "Version.txt", Version("a.bundle", Md5("a2"), "b.bundle", Md5("b"), "c.bundle", Md5("c")));
        web.Put(Pack("Hall") + "a.bundle", "a2");
        web.Put(Pack("Hall") + "b.bundle", "b");
        web.Put(Pack("Hall") + "c.bundle", "c");
        // Lua passes the downloader's Transform, not the component, as the first argument of
        // StartUpdateBundle.
        RunEnv.LuaEnv.Global.Set("upd", Go("updater", typeof(BundleDownloader)).transform);
        Host.Frame();
        // Either callback sets the global result. The chunk returns GetUpdateUrl so the test can
        // compare it with the server's URL.
        var url = Lua(@"result = nil
            CS.LuaCall.StartUpdateBundle(upd, 'Hall', function(p) result = 'ok ' .. p end, function(p) result = 'fail ' .. p end)
            return CS.LuaCall.GetUpdateUrl()")[0];

        Until(() => RunEnv.LuaEnv.Global.Get<string>("result") != null);
        Assert.Equal("ok Hall", RunEnv.LuaEnv.Global.Get<string>("result"));
        Assert.Equal(web.Url, url);
        string hotfix = Path.Combine(PathHelper.AppHotfixResPath, "Hall");
        Assert.Equal("a2", File.ReadAllText(Path.Combine(hotfix, "a.bundle")));
        Assert.Equal("c", File.ReadAllText(Path.Combine(hotfix, "c.bundle")));
        // b.bundle's hash is unchanged, so it must never be requested.
        Assert.DoesNotContain(Pack("Hall") + "b.bundle", web.Hits);
    }

    [Fact]
    public void J16_BundleDownloader_FailsWithoutRemoteVersionOrOnBadFile()
    {
        using var web = new Server();
        // P1 has nothing on the server, so its Version.txt request gets a 404. P2's c.bundle body
        // "not c" fails its listed hash, while d.bundle matches.
        web.Put(Pack("P2") + "Version.txt", Version("c.bundle", Md5("c"), "d.bundle", Md5("d")));
        web.Put(Pack("P2") + "c.bundle", "not c");
        web.Put(Pack("P2") + "d.bundle", "d");
        var bd = Go("updater", typeof(BundleDownloader)).GetComponent<BundleDownloader>();
        var got = new List<string>();
        Host.Frame();
        bd.CheckUpdate("P1", p => got.Add("ok " + p), p => got.Add("fail " + p));
        bd.CheckUpdate("P2", p => got.Add("ok " + p), p => got.Add("fail " + p));

        Until(() => got.Count == 2);
        Assert.Equal(new[] { "fail P1", "fail P2" }, got);
        Assert.True(Logged("no remote Version.txt of P1"));
        // With no remote manifest, P1 must stop after asking for Version.txt.
        Assert.DoesNotContain(web.Hits, h => h.StartsWith(Pack("P1")) && !h.EndsWith("Version.txt"));
        string hotfix = Path.Combine(PathHelper.AppHotfixResPath, "P2");
        // The bad c.bundle is not saved, yet d.bundle is. A failed pack therefore keeps the files
        // that were verified.
        Assert.False(File.Exists(Path.Combine(hotfix, "c.bundle")));
        Assert.True(File.Exists(Path.Combine(hotfix, "d.bundle")));
    }

    [Fact]
    public void J17_ObjectPool_FromLua_SpawnUnspawnClear()
    {
        var prefab = Host.NewAsset("Bullet");
        prefab.AddComponent<PoolProbe>();
        // Every spawned copy is expected to carry this local position, (1, 2, 0).
        prefab.transform.localPosition = new Vector3(1, 2, 0);
        var layer = Go("layer").transform;
        RunEnv.LuaEnv.Global.Set("prefab", prefab.transform);
        RunEnv.LuaEnv.Global.Set("layer", layer);
        var r = Lua(@"local n = CS.LuaCall.ObjectPoolCreate(prefab, 2)
            return n, CS.LuaCall.ObjectPoolSpawn(prefab, layer), CS.LuaCall.ObjectPoolSpawn(prefab, layer)");
        var a = (Transform)r[1];
        var b = (Transform)r[2];

        Assert.Equal(2.0, Convert.ToDouble(r[0]));
        Assert.NotSame(a, b);
        foreach (var t in new[] { a, b })
        {
            Assert.Same(layer, t.parent);
            Assert.True(t.gameObject.activeSelf);
            Assert.Equal(new Vector3(1, 2, 0), t.localPosition);
        }
        // layer's first child is a, the first copy spawned. Unspawning it deactivates it and sends
        // it one OnUnspawn.
        Lua("CS.LuaCall.ObjectPoolUnSpawn(layer:GetChild(0))");
        Assert.False(a.gameObject.activeSelf);
        Assert.Equal(1, a.GetComponent<PoolProbe>().unspawned);
        // Afterwards layer has no children left, and b, active until now, receives its single
        // OnUnspawn.
        Lua("CS.LuaCall.ObjectPoolUnSpawnChildren(layer)");
        Assert.Equal(0, layer.childCount);
        Assert.Equal(1, b.GetComponent<PoolProbe>().unspawned);
        Assert.False(b.gameObject.activeSelf);

        Lua("CS.LuaCall.ObjectPoolClearAll()");
        // A destroyed Unity object compares equal to null only after the frame in which Destroy
        // takes effect, hence the frame before the check.
        Host.Frame();
        Assert.True(a == null && b == null);
    }

    [Fact]
    public void J17_ObjectPool_ReusesUnspawnedCopies_OnlyDeactivatesStrangers()
    {
        var prefab = Host.NewAsset("Bullet");
        var parent = Go("layer").transform;
        var pool = DDOLSingleton<ObjectPoolManager>.Instance;
        var a = pool.Spawn(prefab.transform, parent);
        // The unspawned copy goes back to the pool, and the next Spawn of the same prefab returns
        // that same Transform. With no free copy, Spawn makes a new one.
        pool.Unspawn(a);
        var b = pool.Spawn(prefab.transform, parent);
        Assert.Same(a, b);
        Assert.NotSame(b, pool.Spawn(prefab.transform, parent));

        // stranger was never spawned by the pool. Unspawn only deactivates it and sends OnUnspawn,
        // keeps its parent, and never hands it out from a later Spawn.
        var stranger = Go("stranger", typeof(PoolProbe));
        stranger.transform.SetParent(parent);
        pool.Unspawn(stranger.transform);
        Assert.False(stranger.activeSelf);
        Assert.Same(parent, stranger.transform.parent);
        Assert.Equal(1, stranger.GetComponent<PoolProbe>().unspawned);
        Assert.NotSame(stranger.transform, pool.Spawn(prefab.transform, parent));
    }

    static void Sound(string name, float seconds, int volume)
    {
        var go = Host.NewAsset(name);
        var data = go.AddComponent<AudioData>();
        // The clip is silent, mono and 44.1 kHz, so 3 s is 132300 samples. The clip's length alone
        // decides when a non-looping sound ends.
        data.Clip = AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
        data.Volume = volume;
        Host.RegisterAsset("Sound/" + name, go);
    }

    /// <summary>
    /// Every AudioSource on the audio manager. The reuse test counts these to show that sources are
    /// recycled rather than added per call.
    /// </summary>
    static AudioSource[] Sources()
    {
        return DDOLSingleton<AudioManager>.Instance.GetComponents<AudioSource>();
    }

    [Fact]
    public void J18_Audio_FromLua_MusicLoops_SoundCallsBackAtItsEnd()
    {
        Sound("bgm", 3f, 80);
        Sound("ding", 1f, 50);
        Lua(@"ended = false
            CS.LuaCall.PlayMusic('Sound', 'bgm', 0.5)
            CS.LuaCall.PlaySound('Sound', 'ding', false, function() ended = true end, 1, -1)");
        var music = Sources().Single(s => s.clip.name == "bgm");
        var ding = Sources().Single(s => s.clip.name == "ding");
        Assert.True(music.isPlaying && music.loop);
        // 0.5 times the data volume of 80 gives 0.4, so AudioData.Volume acts as a percentage.
        // ding at 50 with a play volume of 1 gives 0.5.
        Assert.Equal(0.4f, music.volume, 4);
        Assert.Equal(0.5f, ding.volume, 4);

        // At 0.9 s the 1 s ding has not ended. Running 3 s more passes its end and fires the
        // callback, while the looping music keeps playing.
        Host.Run(0.9f);
        Assert.False(RunEnv.LuaEnv.Global.Get<bool>("ended"));
        Host.Run(3f);
        Assert.True(RunEnv.LuaEnv.Global.Get<bool>("ended"));
        Assert.True(music.isPlaying);
        // StopBGM returns the name of the music it stopped.
        Assert.Equal("bgm", Lua("return CS.LuaCall.StopBGM()")[0]);
        Assert.False(music.isPlaying);
    }

    [Fact]
    public void J18_Audio_StoppedOrCutSoundsDoNotCallBack_SourcesReused()
    {
        Sound("hum", 1f, 100);
        Sound("ding", 1f, 100);
        Sound("bell", 2f, 100);
        var am = DDOLSingleton<AudioManager>.Instance;
        var ends = new List<string>();
        am.PlaySoundEff2D("Sound", "hum", true, () => ends.Add("hum"));
        am.PlaySoundEff2D("Sound", "ding", false, () => ends.Add("ding"), 1, 0);
        am.PlaySoundEff2D("Sound", "bell", false, () => ends.Add("bell"), 1, 0); // cuts ding on channel 0
        // A name with no registered asset logs an error and plays nothing.
        am.PlaySoundEff2D("Sound", "none");
        Assert.True(Logged("no sound Sound/none"));
        // hum is stopped and ding was cut by bell, so neither calls back. Only bell runs its full
        // 2 s and reports its end.
        LuaCall.StopSound("Sound", "hum");
        Host.Run(3f);
        Assert.Equal(new[] { "bell" }, ends);
        // Three sounds ran on two sources, because ding and bell shared the channel-0 source.
        Assert.Equal(2, Sources().Length);

        // Playing again into the idle sources must not add a third one.
        am.PlaySoundEff2D("Sound", "hum", true);
        am.PlaySoundEff2D("Sound", "ding", true, null, 1, 0);
        Assert.Equal(2, Sources().Length);
        LuaCall.StopAllSounds();
        Assert.DoesNotContain(Sources(), s => s.isPlaying);
    }

    static void Click()
    {
        // Press and release at the origin, each held for a 0.5 s frame, so one click also advances
        // game time by 1 s.
        Host.SetMouse(Vector3.zero, true);
        Host.Frame(0.5f);
        Host.SetMouse(Vector3.zero, false);
        Host.Frame(0.5f);
    }

    static UmengManager Umeng2Levels()
    {
        // Clears the analytics call log, starts the component with two levels and runs a
        // half-second frame. The two start-up calls this logs are skipped by the tests' Skip(2).
        Umeng.Analytics.Calls.Clear();
        var um = Go("umeng", typeof(UmengManager)).GetComponent<UmengManager>();
        um.levelCount = 2;
        Host.Frame(0.5f);
        return um;
    }

    [Fact]
    public void J19_Umeng_LevelsPagesClicks_TotalsKeptAcrossRuns()
    {
        var um = Umeng2Levels();
        Assert.Contains("StartWithAppKeyAndChannelId(YOUR_UMENG_ANDROID_APPKEY, dornerix)", Umeng.Analytics.Calls);
        um.StartLevel("L1");
        um.PageBegin("menu");
        // Two clicks of 1 s each on the menu page. menu=2 is reported when the play page begins,
        // and costTime=2, clickCount=2 when the level finishes.
        Click();
        Click();
        um.PageBegin("play");
        um.FinishLevel();
        um.FinishLevel(); // nothing open: ignored
        // This click comes after the level is finished and adds nothing before onPause.
        Click();
        um.gameObject.SendMessage("OnApplicationPause", true);
        Assert.Equal(new[] { "StartLevel(L1)", "Event(LevelData_L1, {menu=2})", "FinishLevel(L1)",
            "Event(LevelData_L1, {costTime=2, clickCount=2})", "onPause()" }, Umeng.Analytics.Calls.Skip(2));

        Host.Reset(); // the next run, same saved data
        um = Umeng2Levels();
        um.StartLevel("L2");
        um.PageEnd(); // no page open: nothing to report
        Host.Run(1f, 0.5f);
        um.StartLevel("L2"); // the open one is reported failed
        // costTime=3 counts only from the second StartLevel. clickCount is 0 because this run has
        // no clicks.
        Host.Run(3f, 0.5f);
        um.FinishLevel();
        Assert.Equal(new[] { "StartLevel(L2)", "FailLevel(L2)", "StartLevel(L2)", "Event(TotalTimeForAllLevel, {2=5})",
            "FinishLevel(L2)", "Event(LevelData_L2, {costTime=3, clickCount=0})" }, Umeng.Analytics.Calls.Skip(2));
    }

    [Fact]
    public void J20_Paths_AssetUtil_SerializableDictionary()
    {
        // Off Android the hotfix path is the streaming-assets path itself. On Android it moves to
        // persistentDataPath + "/Game/".
        Assert.Equal(Application.streamingAssetsPath, PathHelper.AppResPath);
        Assert.Equal(PathHelper.AppResPath, PathHelper.AppHotfixResPath);
        Host.Platform = RuntimePlatform.Android;
        Assert.Equal(Application.persistentDataPath + "/Game/", PathHelper.AppHotfixResPath);

        string file = Path.Combine(Application.persistentDataPath, "cfg.txt");
        File.WriteAllText(file, "x=1");
        Assert.Equal("x=1", AssetUtil.ReadFile(file));

        // As the engine's serializer fills it: the lists, then OnAfterDeserialize.
        var dict = new SerializableDictionary<string, int> { ["stale"] = 9 };
        // OnAfterDeserialize must replace the earlier contents and pair keys with values by index
        // up to the shorter list. Three keys and two values give {a=1, b=2}, dropping "c" and
        // "stale".
        var fields = BindingFlags.NonPublic | BindingFlags.Instance;
        typeof(SerializableDictionary<string, int>).GetField("_keys", fields).SetValue(dict, new List<string> { "a", "b", "c" });
        typeof(SerializableDictionary<string, int>).GetField("_values", fields).SetValue(dict, new List<int> { 1, 2 });
        dict.OnAfterDeserialize();
        Assert.Equal(new Dictionary<string, int> { ["a"] = 1, ["b"] = 2 }, dict);
    }

    [Fact]
    public void J20_AssetUtil_StreamingPathNeedsTheDeviceOnAndroid_OtherPathsThrow()
    {
        string file = Application.streamingAssetsPath + "/cfg.txt";
        File.WriteAllText(file, "x=1");
        Assert.Equal("x=1", AssetUtil.ReadFile(file));
        // On Android a streaming-assets path is read through the device's Java classes. Off device
        // that throws, and ReadFile logs the exception and returns null.
        Host.Platform = RuntimePlatform.Android;
        Assert.Null(AssetUtil.ReadFile(file));
        Assert.True(Logged("Exception: System.Exception: AndroidJavaClass is only supported on Android"));
        // Any other path is read directly, so a missing file throws instead of returning null.
        Assert.Throws<FileNotFoundException>(() => AssetUtil.ReadFile(Path.Combine(Host.DataPath, "none.txt")));
    }

    /// <summary>
    /// Logs "a", then "b1", then "c" across two Task.Yield awaits, or throws after "b1" when fail
    /// is set. Awaiting the already-completed ETTask adds no frame, so "b" and 1 are logged
    /// together.
    /// </summary>
    static async ETVoid Steps(List<string> log, bool fail)
    {
        log.Add("a");
        await Task.Yield();
        log.Add("b" + await ETTask.FromResult(1));
        await Task.Yield();
        if (fail)
            throw new InvalidOperationException("step failed");
        log.Add("c");
    }

    static async Task AwaitETVoid(List<string> log)
    {
        // Awaiting an ETVoid throws InvalidOperationException even though these steps succeed. The
        // test reads that exception from the returned Task.
        await Steps(log, false);
    }

    [Fact]
    public void J21_ETVoid_RunsOnFrames_AwaitingThrows_CompletedTasks()
    {
        var log = new List<string>();
        Host.Frame();
        // The method runs synchronously up to its first yield, so "a" is logged before any frame.
        // Each later Host.Frame resumes one yielded continuation.
        Steps(log, false).Coroutine();
        Assert.Equal(new[] { "a" }, log);
        Host.Frame();
        Assert.Equal(new[] { "a", "b1" }, log);
        Host.Frame();
        Assert.Equal(new[] { "a", "b1", "c" }, log);

        // Started with Coroutine, a failing ETVoid is logged as an error instead of being thrown
        // to the caller, once two frames have reached the throw.
        Steps(log, true).Coroutine();
        Host.Frame();
        Host.Frame();
        Assert.True(Logged("Error: System.InvalidOperationException: step failed"));
        Assert.IsType<InvalidOperationException>(AwaitETVoid(log).Exception.InnerException);

        // CompletedTasks is found by name through reflection. Its fields hold finished tasks, and
        // reading True twice gives the same instance.
        var completed = typeof(ETVoid).Assembly.GetType("CompletedTasks");
        var t = (ETTask<bool>)completed.GetField("True").GetValue(null);
        Assert.True(t.IsCompleted && t.GetResult());
        Assert.Same(t, completed.GetField("True").GetValue(null));
        Assert.Equal(-1, ((ETTask<int>)completed.GetField("MinusOne").GetValue(null)).GetResult());
    }

    [Fact]
    public void J21_AwaiterStatus_OnlyPendingIsIncomplete()
    {
        // Only Pending counts as incomplete. Faulted is complete but not successful, and Succeeded
        // is a success.
        Assert.False(AwaiterStatus.Pending.IsCompleted());
        Assert.True(AwaiterStatus.Faulted.IsCompleted() && AwaiterStatus.Faulted.IsFaulted());
        Assert.False(AwaiterStatus.Faulted.IsCompletedSuccessfully());
        Assert.True(AwaiterStatus.Canceled.IsCompleted() && AwaiterStatus.Canceled.IsCanceled());
        Assert.True(AwaiterStatus.Succeeded.IsCompletedSuccessfully());
    }
}
