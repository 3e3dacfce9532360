// Stand-in for the Unity engine (UnityEngine): objects, null rule, instantiate and destroy. Not the engine's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] int instanceId = ++nextId;
        [NonSerialized] string objName = "";

        internal void Renumber() { instanceId = ++nextId; objName = ""; }

        public virtual string name { get { return objName; } set { objName = value ?? ""; } }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        /// <summary>
        /// This compares references only, so two different destroyed objects are unequal here.
        /// Unity's Equals counts any two destroyed objects as equal, as the == operator here does,
        /// and a destroyed object still equals a plain null in both.
        /// </summary>
        public override bool Equals(object o) { return o is Object ob ? ReferenceEquals(ob, this) : o == null && destroyed; }
        public override int GetHashCode() { return instanceId; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

        public static Object Instantiate(Object original) { return Lifecycle.Instantiate(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Lifecycle.Instantiate(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) { return Lifecycle.Instantiate(original, parent, worldPositionStays, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Lifecycle.Instantiate(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Lifecycle.Instantiate(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        public static void Destroy(Object obj) { Lifecycle.Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Lifecycle.Destroy(obj, t); }
        public static void DontDestroyOnLoad(Object target) { Lifecycle.Keep(target); }

        public static T FindObjectOfType<T>() where T : Object { var l = Lifecycle.FindAll(typeof(T)); return l.Count > 0 ? (T)l[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object { return Lifecycle.FindAll(typeof(T)).ConvertAll(o => (T)o).ToArray(); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            foreach (var m in new[] { "Awake", "OnEnable" })
            {
                var mi = Lifecycle.FindMethod(type, m, 0);
                if (mi != null) Lifecycle.Invoke(mi, o, null);
            }
            return o;
        }
    }
}
