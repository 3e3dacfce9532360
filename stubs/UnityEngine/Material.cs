// Stand-in for the Unity engine (UnityEngine): shaders by name, materials as property bags. Not the engine's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        // Every name is found: there are no compiled shaders to miss.
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        readonly HashSet<string> keywords = new HashSet<string>();

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            props = new Dictionary<string, object>(source.props);
            keywords = new HashSet<string>(source.keywords);
        }

        /// <summary>
        /// This property always uses the _Color entry, and mainTexture always uses _MainTex, where
        /// Unity first takes the property that a shader marks [MainColor] or [MainTexture] and
        /// falls back to those names only when there is none.
        /// </summary>
        public Color color
        {
            get { return props.ContainsKey("_Color") ? GetColor("_Color") : Color.white; }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        T Get<T>(string name) { return props.TryGetValue(name, out var v) && v is T t ? t : default; }

        public Color GetColor(string name) { return Get<Color>(name); }
        public void SetColor(string name, Color value) { props[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetFloat(string name, float value) { props[name] = value; }
        public Vector4 GetVector(string name) { return Get<Vector4>(name); }
        public void SetVector(string name, Vector4 value) { props[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name); }
        public void SetTexture(string name, Texture value) { props[name] = value; }

        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
    }
}
