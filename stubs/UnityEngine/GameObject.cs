// Stand-in for the Unity engine (UnityEngine): game objects. Not the engine's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform tr;
        [NonSerialized] internal bool asset, kept;
        bool active = true;

        /// <summary>
        /// Any string can be stored as the tag here, while Unity's tag setter throws for a tag that
        /// is not defined.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            Lifecycle.AddTransform(this, components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0);
            if (components != null)
                foreach (var t in components)
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, bool asAsset)
        {
            this.name = name;
            asset = asAsset;
            Lifecycle.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return tr; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (var t = tr; t != null; t = t.parentTr)
                {
                    var g = t.gameObject;
                    if (!g.active) return false;
                    if (t.parentTr == null && g.asset) return false;
                }
                return true;
            }
        }
        internal bool activeSelfField { get { return active; } set { active = value; } }

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            bool was = activeInHierarchy;
            active = value;
            Lifecycle.ActiveChanged(this, was);
        }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return Lifecycle.AddComponent(this, type, true); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() { var l = new List<T>(); Collect(l, false, true); return l.ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, true, includeInactive, true); return l.Count > 0 ? l[0] : default(T); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, true, includeInactive); return l.ToArray(); }
        public T GetComponentInParent<T>()
        {
            for (var t = tr; t != null; t = t.parentTr)
                if (t.gameObject.activeInHierarchy)
                {
                    var c = t.gameObject.GetComponent<T>();
                    if (c != null) return c;
                }
            return default(T);
        }

        internal void Collect<T>(List<T> into, bool deep, bool includeInactive, bool firstOnly = false)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components)
                if (c is T x && !c.destroyed)
                {
                    into.Add(x);
                    if (firstOnly) return;
                }
            if (!deep) return;
            foreach (var ch in tr.children.ToArray())
            {
                ch.gameObject.Collect(into, true, includeInactive, firstOnly);
                if (firstOnly && into.Count > 0) return;
            }
        }

        public void SendMessage(string methodName) { Lifecycle.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { Lifecycle.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { Lifecycle.Send(this, methodName, null, false, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Lifecycle.Send(this, methodName, value, true, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Lifecycle.Send(this, methodName, value, value != null, options);
            foreach (var ch in tr.children.ToArray()) ch.gameObject.BroadcastMessage(methodName, value, options);
        }

        public static GameObject Find(string name) { return Lifecycle.FindByPath(name); }
        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Lifecycle.FindByTag(tag); }
    }
}
