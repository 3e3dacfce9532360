// Stand-in for the Unity engine (UnityEngine): Application, PlayerPrefs, Resources, scenes and script attributes. Not the engine's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, IPhonePlayer, Android }

    public static class Application
    {
        public static RuntimePlatform platform { get { return Host.Platform; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        /// <summary>
        /// Fixed at true here, even outside a running game; Unity gives false in the editor when
        /// not in play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static string productName { get { return Host.ProductName; } }
        public static string dataPath { get { return Dir("Data"); } }
        public static string streamingAssetsPath { get { return Dir("Data/StreamingAssets"); } }
        public static string persistentDataPath { get { return Dir("persistent"); } }
        /// <summary>
        /// Only adds the URL to Host.Urls; Unity hands it to the system to open in a browser or
        /// app.
        /// </summary>
        public static void OpenURL(string url) { Host.Urls.Add(url); }
        /// <summary>
        /// Only sets Host.QuitRequested; Unity shuts the player down, and ignores the call in the
        /// editor.
        /// </summary>
        public static void Quit() { Host.QuitRequested = true; }
        public static void LoadLevel(int index) { SceneManager.LoadScene(index); }
        public static void LoadLevel(string name) { SceneManager.LoadScene(name); }

        static string Dir(string sub)
        {
            var d = Path.Combine(Host.DataPath, sub);
            Directory.CreateDirectory(d);
            return d.Replace('\\', '/');
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        internal static void Forget() { prefs = null; }

        static Dictionary<string, string> Prefs()
        {
            if (prefs != null) return prefs;
            prefs = new Dictionary<string, string>();
            if (System.IO.File.Exists(File))
                foreach (var line in System.IO.File.ReadAllLines(File))
                {
                    int i = line.IndexOf('\t');
                    if (i > 0) prefs[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                }
            return prefs;
        }

        static void Set(string key, string kind, string value)
        {
            Prefs()[key] = kind + value;
            // Every set writes the whole file at once; Unity keeps changes in memory until Save is
            // called or the application quits.
            Save();
        }

        static string Get(string key, string kind)
        {
            return Prefs().TryGetValue(key, out var v) && v.StartsWith(kind) ? v.Substring(1) : null;
        }

        public static void SetInt(string key, int value) { Set(key, "i", value.ToString()); }
        public static void SetFloat(string key, float value) { Set(key, "f", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s", value); }
        public static int GetInt(string key, int defaultValue = 0) { var v = Get(key, "i"); return v == null ? defaultValue : int.Parse(v); }
        public static float GetFloat(string key, float defaultValue = 0f) { var v = Get(key, "f"); return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, "s") ?? defaultValue; }

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var p in Prefs()) sb.Append(Uri.EscapeDataString(p.Key)).Append('\t').Append(Uri.EscapeDataString(p.Value)).Append('\n');
            System.IO.File.WriteAllText(File, sb.ToString());
        }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text ?? ""; }
        public string text { get { return content; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal int startFrame = Time.frameCount;
        public bool isDone { get { return done; } }
        /// <summary>
        /// Jumps straight from 0 to 1; Unity reports values in between while a load runs.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Host.assets.TryGetValue(path, out var o) && o ? o : null; }
        /// <summary>
        /// Unloads nothing and is done at once; Unity's operation frees assets that have no
        /// references and finishes later.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    /// <summary>
    /// Takes one type only; Unity also has constructors that take two or three types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { Scenes.Request(sceneBuildIndex, null, false); }
        public static void LoadScene(string sceneName) { Scenes.Request(-1, sceneName, false); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Scenes.Request(sceneBuildIndex, null, true); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Scenes.Request(-1, sceneName, true); }
    }

    internal static class Scenes
    {
        internal static readonly List<KeyValuePair<string, Action>> registered = new List<KeyValuePair<string, Action>>();
        static readonly List<KeyValuePair<int, AsyncOperation>> pending = new List<KeyValuePair<int, AsyncOperation>>();

        internal static void Clear() { registered.Clear(); pending.Clear(); }

        internal static AsyncOperation Request(int index, string name, bool async)
        {
            if (name != null) index = registered.FindIndex(p => p.Key == name);
            if (index < 0 || index >= registered.Count)
            {
                Debug.LogError(name != null
                    ? "Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\nTo add a scene to the build settings use the menu File->Build Settings..."
                    : "Scene with build index: " + index + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add(new KeyValuePair<int, AsyncOperation>(index, async ? op : null));
            return async ? op : null;
        }

        internal static void Process()
        {
            var due = pending.FindAll(p => p.Value == null || p.Value.startFrame < Time.frameCount);
            foreach (var p in due)
            {
                pending.Remove(p);
                Lifecycle.UnloadScene();
                registered[p.Key].Value?.Invoke();
                if (p.Value != null) p.Value.done = true;
            }
        }
    }
}
