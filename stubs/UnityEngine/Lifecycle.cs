// Stand-in for the Unity engine (UnityEngine): object registry, messages, activation, destruction and cloning. Not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> all = new List<Component>();
        static readonly List<KeyValuePair<Object, float>> timed = new List<KeyValuePair<Object, float>>();
        static readonly List<Object> endOfFrame = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Assembly stubs = typeof(Object).Assembly;
        const BindingFlags Own = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static void Register(GameObject g) { objects.Add(g); }

        internal static bool InScene(GameObject g) { return !g.destroyed && !g.tr.root.gameObject.asset; }

        internal static void AddTransform(GameObject g, bool rect)
        {
            var t = rect ? new RectTransform() : new Transform();
            t.go = g;
            g.tr = t;
            g.components.Add(t);
        }

        internal static Component AddComponent(GameObject g, Type type, bool messages)
        {
            if (type == typeof(RectTransform) && !(g.tr is RectTransform)) return ToRect(g);
            if (typeof(Transform).IsAssignableFrom(type)) return g.tr;
            // Only the first type named by each RequireComponent is added here, while Unity adds
            // each of the up to three types the attribute can name.
            for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
                foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), false))
                    if (g.GetComponent(r.m_Type0) == null) AddComponent(g, r.m_Type0, messages);
            var c = (Component)Activator.CreateInstance(type, true);
            Defaults(c);
            c.go = g;
            g.components.Add(c);
            all.Add(c);
            if (messages && g.activeInHierarchy) Awake(c);
            return c;
        }

        // As the engine's serializer does for a new script: null serialized arrays, lists and events start empty.
        static void Defaults(Component c)
        {
            for (var t = c.GetType(); t.Assembly != stubs; t = t.BaseType)
                foreach (var f in t.GetFields(Own))
                {
                    var ft = f.FieldType;
                    if (f.IsInitOnly || f.GetValue(c) != null || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (typeof(Events.UnityEventBase).IsAssignableFrom(ft) || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(c, Activator.CreateInstance(ft));
                }
        }

        static RectTransform ToRect(GameObject g)
        {
            var old = g.tr;
            var r = new RectTransform { go = g, parentTr = old.parentTr, children = old.children };
            r.localPosition = old.localPosition; r.localRotation = old.localRotation; r.localScale = old.localScale;
            if (old.parentTr != null) old.parentTr.children[old.parentTr.children.IndexOf(old)] = r;
            foreach (var ch in r.children) ch.parentTr = r;
            g.components[g.components.IndexOf(old)] = r;
            g.tr = r;
            old.destroyed = true;
            return r;
        }

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
                foreach (var mi in t.GetMethods(Own))
                    if (mi.Name == name && mi.GetParameters().Length == argc && !mi.IsGenericMethodDefinition) { m = mi; break; }
            return methods[key] = m;
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static bool Call(Component c, string name)
        {
            var m = FindMethod(c.GetType(), name, 0);
            if (m == null) return false;
            var r = Invoke(m, c, null);
            // Any message method returning an IEnumerator is started as a coroutine here, whereas
            // in Unity only some, such as Start, can run as coroutines, and Awake or Update
            // cannot.
            if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            return true;
        }

        internal static bool Enabled(Component c) { return !(c is Behaviour b) || b.enabled; }

        internal static void Awake(Component c)
        {
            c.awoken = true;
            Call(c, "Awake");
            if (Enabled(c) && !c.destroyed && c.go.activeInHierarchy && !c.enableCalled) Enable(c);
        }

        static void Enable(Component c) { c.enableCalled = true; Call(c, "OnEnable"); }

        static void Disable(Component c)
        {
            if (!c.enableCalled) return;
            c.enableCalled = false;
            Call(c, "OnDisable");
        }

        internal static void SetEnabled(Behaviour b, bool on) { if (on) Enable(b); else Disable(b); }

        internal static void ActiveChanged(GameObject g, bool was)
        {
            if (was != g.activeInHierarchy) HierarchyActiveChanged(g, was);
        }

        internal static void HierarchyActiveChanged(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (now == was) return;
            var list = new List<GameObject>();
            Subtree(g, list, true);
            foreach (var o in list)
                foreach (var c in o.components.ToArray())
                {
                    if (c.destroyed || o.activeInHierarchy != now) continue;
                    if (!now)
                    {
                        Disable(c);
                        if (c is MonoBehaviour mb) Scheduler.Stop(mb, null, null);
                    }
                    else if (!c.awoken) Awake(c);
                    else if (Enabled(c) && !c.enableCalled) Enable(c);
                }
        }

        static void Subtree(GameObject g, List<GameObject> into, bool isRoot)
        {
            if (!isRoot && !g.activeSelf) return;
            into.Add(g);
            foreach (var ch in g.tr.children) Subtree(ch.gameObject, into, false);
        }

        internal static void Send(GameObject g, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool got = false;
            if (g.activeInHierarchy)
                foreach (var c in g.components.ToArray())
                {
                    if (c.destroyed) continue;
                    var m = hasValue ? FindMethod(c.GetType(), name, 1) : null;
                    if (m != null) Invoke(m, c, new[] { value });
                    else if ((m = FindMethod(c.GetType(), name, 0)) != null) Invoke(m, c, null);
                    got |= m != null;
                }
            if (!got && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static GameObject FindByPath(string path)
        {
            bool rooted = path.StartsWith("/");
            var parts = path.Trim('/').Split('/');
            foreach (var g in objects)
            {
                if (!InScene(g) || !g.activeInHierarchy) continue;
                var t = g.tr;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.name == parts[i]) { t = t.parentTr; i--; }
                if (i < 0 && (!rooted || t == null)) return g;
            }
            return null;
        }

        internal static GameObject[] FindByTag(string tag)
        {
            return objects.FindAll(g => g.tag == tag && InScene(g) && g.activeInHierarchy).ToArray();
        }

        internal static List<Object> FindAll(Type type)
        {
            var r = new List<Object>();
            foreach (var g in objects)
            {
                if (!InScene(g) || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) r.Add(g);
                foreach (var c in g.components) if (type.IsInstanceOfType(c) && !c.destroyed) r.Add(c);
            }
            return r;
        }

        internal static void Keep(Object o)
        {
            var g = o as GameObject ?? (o as Component)?.gameObject;
            // A component or child object marks its root as kept here, while Unity's
            // DontDestroyOnLoad only works on root objects and logs a warning for a child.
            if (g != null) g.tr.root.gameObject.kept = true;
        }

        // Destruction

        internal static void Destroy(Object o, float t)
        {
            if (o == null) return;
            if (t > 0f) timed.Add(new KeyValuePair<Object, float>(o, Time.time + t));
            else endOfFrame.Add(o);
        }

        internal static void EndOfFrame()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = new List<Object>(endOfFrame);
                endOfFrame.Clear();
                timed.RemoveAll(p => { if (p.Value <= Time.time) { due.Add(p.Key); return true; } return false; });
                if (due.Count == 0) return;
                foreach (var o in due) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) { g.activeSelfField = false; HierarchyActiveChanged(g, true); g.activeSelfField = true; }
                var list = new List<GameObject>();
                Collect(g, list);
                foreach (var x in list)
                    foreach (var c in x.components.ToArray())
                        if (c.awoken && !c.destroyed) { c.awoken = false; Call(c, "OnDestroy"); }
                foreach (var x in list)
                {
                    foreach (var c in x.components) Kill(c);
                    x.destroyed = true;
                    objects.Remove(x);
                }
                g.tr.parentTr?.children.Remove(g.tr);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                Disable(c);
                if (c.awoken) Call(c, "OnDestroy");
                Kill(c);
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Collect(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (var ch in g.tr.children) Collect(ch.gameObject, into);
        }

        static void Kill(Component c)
        {
            c.destroyed = true;
            all.Remove(c);
            if (c is MonoBehaviour mb)
            {
                Scheduler.Stop(mb, null, null);
                Scheduler.CancelInvoke(mb, null);
            }
        }

        internal static void Clear()
        {
            for (int i = 0; i < 5 && objects.Count > 0; i++)
                foreach (var g in objects.ToArray()) if (!g.destroyed && g.tr.parentTr == null) DestroyNow(g);
            foreach (var g in objects) g.destroyed = true;
            objects.Clear();
            all.Clear();
            timed.Clear();
            endOfFrame.Clear();
        }

        internal static void UnloadScene()
        {
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.tr.parentTr == null && !g.kept && !g.asset) DestroyNow(g);
        }

        // Instantiate

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)New(original.GetType());
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CloneTree(srcGo, null, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            root.name = srcGo.name + "(Clone)";
            var t = root.tr;
            if (parent != null) { t.parentTr = parent; parent.children.Add(t); }
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            else if (parent == null || worldStays) { t.position = srcGo.tr.position; t.rotation = srcGo.tr.rotation; }
            if (root.activeInHierarchy) HierarchyActiveChanged(root, false);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var g = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
            g.activeSelfField = src.activeSelf;
            map[src] = g;
            foreach (var c in src.components)
            {
                if (c.destroyed) continue;
                Component n;
                if (c is Transform)
                {
                    n = c is RectTransform ? new RectTransform() : new Transform();
                    n.go = g;
                    g.tr = (Transform)n;
                    g.components.Add(n);
                }
                else
                {
                    n = (Component)New(c.GetType());
                    n.go = g;
                    g.components.Add(n);
                    all.Add(n);
                }
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            if (parent != null) { g.tr.parentTr = parent; parent.children.Add(g.tr); }
            foreach (var ch in src.tr.children) CloneTree(ch.gameObject, g.tr, map, pairs);
            return g;
        }

        static object New(Type t)
        {
            var o = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            if (o is Object u) u.Renumber();
            return o;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            (src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool stub = t.Assembly == stubs;
                foreach (var f in t.GetFields(Own))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!stub && (f.IsInitOnly || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
                    var ft = f.FieldType;
                    var v = f.GetValue(src);
                    // Null arrays and lists become empty, as with Unity's serializer, but a null
                    // field of a [Serializable] class stays null here, while Unity's serializer
                    // gives it a new instance.
                    if (v == null && !stub && (ft.IsArray || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
                        v = ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft);
                    if (Copy(v, stub, map, out v)) f.SetValue(dst, v);
                }
            }
            (dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static bool Serializable(Type t) { return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !t.FullName.StartsWith("System."); }

        static bool Copy(object v, bool stub, Dictionary<object, object> map, out object r)
        {
            r = v;
            if (v == null || v is string) return true;
            if (v is Object o) { if (map.TryGetValue(o, out var c)) r = c; return true; }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is decimal) return true;
            if (t.IsValueType)
            {
                if (t.Assembly == stubs || t.Assembly == typeof(object).Assembly) return true;
                if (!stub && !Serializable(t)) return false;
                CopyFields(v, v, map);
                return true;
            }
            // A plain object reached twice is cloned once and shared by both fields, while Unity's
            // serializer stores such classes by value, so its clone gets a separate copy for each
            // field.
            if (map.TryGetValue(v, out var done)) { r = done; return true; }
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    if (!Copy(a.GetValue(i), stub, map, out var e)) return false;
                    na.SetValue(e, i);
                }
                r = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v)
                {
                    if (!Copy(x, stub, map, out var e)) return false;
                    nl.Add(e);
                }
                r = nl;
                return true;
            }
            if (!stub) return Deep(v, t, map, out r);
            if (v is Delegate d)
            {
                Delegate nd = null;
                foreach (var part in d.GetInvocationList())
                    nd = Delegate.Combine(nd, part.Target is Object to && map.TryGetValue(to, out var tc)
                        ? Delegate.CreateDelegate(t, tc, part.Method) : part);
                r = nd;
                return true;
            }
            if (v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) { Copy(e.Value, stub, map, out var ev); nd[e.Key] = ev; }
                r = nd;
                return true;
            }
            return Deep(v, t, map, out r) || true;
        }

        static bool Deep(object v, Type t, Dictionary<object, object> map, out object r)
        {
            r = v;
            if (!Serializable(t)) return false;
            r = New(t);
            map[v] = r;
            CopyFields(v, r, map);
            return true;
        }
    }
}
