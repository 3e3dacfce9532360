// THE HOST'S PART, not the engine: drives the Unity engine stand-in from tests and tools
// (runs frames, sets input, registers assets and scenes). Not the engine's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static string DataPath = Path.Combine(Path.GetTempPath(), "unity-host");
        public static readonly List<string> Logs = new List<string>();
        public static bool Quiet;
        public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
        public static string ProductName = "Game";
        public static readonly List<string> Urls = new List<string>();
        public static bool QuitRequested;
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly bool[] prevHeld = new bool[3];
        static readonly FrameContext context = new FrameContext();

        public static void Reset()
        {
            Lifecycle.Clear();
            Scheduler.Clear();
            Scenes.Clear();
            assets.Clear();
            Logs.Clear();
            Urls.Clear();
            QuitRequested = false;
            Platform = RuntimePlatform.LinuxPlayer;
            context.Clear();
            PlayerPrefs.Forget();
            Time.deltaTime = Time.unscaledDeltaTime = Time.time = Time.unscaledTime = Time.realtimeSinceStartup = Time.fixedTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            SetScreen(1920, 1080);
            Input.mouse = Vector3.zero;
            for (int i = 0; i < 3; i++) Input.held[i] = Input.down[i] = Input.up[i] = prevHeld[i] = false;
            Input.touchList = new Touch[0];
            GUI.HostClick = null;
            RenderTexture.active = null;
        }

        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void SetMouse(Vector3 pos, bool down) { Input.mouse = pos; Input.held[0] = down; }
        public static void SetTouches(params Touch[] touches) { Input.touchList = touches ?? new Touch[0]; }

        // A GameObject registered here (or built under NewAsset) is a prefab: outside the scene, no messages until cloned.
        public static void RegisterAsset(string resourcesPath, Object asset)
        {
            assets[resourcesPath] = asset;
            if (asset is GameObject g && g.transform.parent == null) g.asset = true;
        }
        public static GameObject NewAsset(string name) { var g = new GameObject(name, true); Lifecycle.AddTransform(g, false); return g; }

        public static void RegisterScene(string name, Action build) { Scenes.registered.Add(new KeyValuePair<string, Action>(name, build)); }

        public static void LoadScene(string name) { SceneManager.LoadScene(name); Lifecycle.EndOfFrame(); Scenes.Process(); }

        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (int n = (int)Math.Ceiling(seconds / dt - 1e-3); n > 0; n--) Frame(dt);
        }

        public static void Frame(float dt = 1f / 60f)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += dt;
            // Advances by the simulated dt here, not by wall-clock time as in Unity.
            Time.realtimeSinceStartup += dt;
            Time.frameCount++;
            for (int i = 0; i < 3; i++)
            {
                Input.down[i] = Input.held[i] && !prevHeld[i];
                Input.up[i] = !Input.held[i] && prevHeld[i];
                prevHeld[i] = Input.held[i];
            }

            foreach (var c in Live())
                if (!c.started) { c.started = true; Lifecycle.Call(c, "Start"); }
            float fdt = Time.fixedDeltaTime, saved = Time.deltaTime;
            while (fdt > 0f && Time.fixedTime + fdt <= Time.time + 1e-5f)
            {
                Time.fixedTime += fdt;
                Time.deltaTime = fdt;
                Message("FixedUpdate");
            }
            Time.deltaTime = saved;
            Message("Update");
            Scheduler.RunInvokes();
            Scheduler.Run(false);
            context.Run();
            Message("LateUpdate");
            // Called once per frame here, while Unity calls OnGUI once per GUI event, which is at
            // least a layout and a repaint pass each frame.
            Message("OnGUI");
            Scheduler.Run(true);
            Lifecycle.EndOfFrame();
            Scenes.Process();
        }

        static List<Component> Live()
        {
            var r = new List<Component>();
            foreach (var c in Lifecycle.all.ToArray())
                if (!c.destroyed && c.awoken && Lifecycle.Enabled(c) && c.go.activeInHierarchy) r.Add(c);
            return r;
        }

        static void Message(string name)
        {
            foreach (var c in Live())
                if (c.started && !c.destroyed && Lifecycle.Enabled(c) && c.go.activeInHierarchy && Lifecycle.FindMethod(c.GetType(), name, 0) != null)
                    Lifecycle.Call(c, name);
        }

        sealed class FrameContext : SynchronizationContext
        {
            readonly Queue<KeyValuePair<SendOrPostCallback, object>> queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state) { lock (queue) queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state)); }
            public override void Send(SendOrPostCallback d, object state) { d(state); }
            public override SynchronizationContext CreateCopy() { return this; }
            internal void Clear() { lock (queue) queue.Clear(); }

            internal void Run()
            {
                int n;
                lock (queue) n = queue.Count;
                for (; n > 0; n--)
                {
                    KeyValuePair<SendOrPostCallback, object> item;
                    lock (queue) item = queue.Dequeue();
                    try
                    {
                        item.Key(item.Value);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
