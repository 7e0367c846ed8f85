// Stand-in for UnityEngine.Material, Shader and MaterialPropertyBlock (Unity engine stand-in, see
// README.md). Nothing is drawn: a material keeps its shader, named properties, keywords and render
// queue so the code reads back what it wrote. Shader.Find gives one shader per name. Resources
// reads materials from JSON: {"material": {"shader": "Standard", "color": [r, g, b, a],
// "floats": {...}, "colors": {...}, "keywords": [...], "renderQueue": 2000}}.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Property values live in plain tables that the shader never fills, so a new material reads
    /// clear, zero or null until a value is set, where Unity gives the shader's defaults.
    /// </summary>
    public class Material : Object
    {
        Shader m_Shader;
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            keywords = new HashSet<string>(source.keywords);
            renderQueue = source.renderQueue;
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        /// <summary>
        /// This starts at 2000 whatever the shader is; in Unity, a queue that was never set is the
        /// shader's own, such as 3000 for a transparent shader.
        /// </summary>
        public int renderQueue { get; set; } = 2000;

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        /// <summary>A colour never set reads as clear.</summary>
        public Color GetColor(string name)
        {
            return colors.TryGetValue(name, out var value) ? value : Color.clear;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out var value) ? value : 0f;
        }

        public void SetInt(string name, int value)
        {
            SetFloat(name, value);
        }

        public int GetInt(string name)
        {
            return (int)GetFloat(name);
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return textures.TryGetValue(name, out var value) ? value : null;
        }

        /// <summary>Whether the material has a value for the property (the shader's own property list is not known).</summary>
        public bool HasProperty(string name)
        {
            return floats.ContainsKey(name) || colors.ContainsKey(name) || textures.ContainsKey(name);
        }

        public void EnableKeyword(string keyword)
        {
            keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword)
        {
            keywords.Remove(keyword);
        }

        public bool IsKeywordEnabled(string keyword)
        {
            return keywords.Contains(keyword);
        }

        protected internal override Object CloneAsset()
        {
            return new Material(this);
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            AssetReader.kinds["material"] = Read;
            Host.Resetting += Shader.Reset;
        }

        /// <summary>Reads the "material" kind of Resources asset.</summary>
        static Object Read(JsonElement json, string name)
        {
            var shaderName = json.TryGetProperty("shader", out var s) ? s.GetString() : "Standard";
            var material = new Material(Shader.Find(shaderName)) { name = name };
            if (json.TryGetProperty("color", out var c))
            {
                material.color = ReadColor(c);
            }
            if (json.TryGetProperty("floats", out var f))
            {
                foreach (var p in f.EnumerateObject())
                {
                    material.SetFloat(p.Name, p.Value.GetSingle());
                }
            }
            if (json.TryGetProperty("colors", out var cs))
            {
                foreach (var p in cs.EnumerateObject())
                {
                    material.SetColor(p.Name, ReadColor(p.Value));
                }
            }
            if (json.TryGetProperty("keywords", out var k))
            {
                foreach (var keyword in k.EnumerateArray())
                {
                    material.EnableKeyword(keyword.GetString());
                }
            }
            if (json.TryGetProperty("renderQueue", out var q))
            {
                material.renderQueue = q.GetInt32();
            }
            return material;
        }

        static Color ReadColor(JsonElement json)
        {
            return (Color)AssetReader.Value(json, typeof(Color), null);
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        Shader()
        {
        }

        /// <summary>The shader of that name; every name is known, and each always gives the same shader.</summary>
        public static Shader Find(string name)
        {
            // An unknown name makes a new shader here, while Unity's Shader.Find gives null for
            // it.
            if (!shaders.TryGetValue(name, out var shader))
            {
                shader = new Shader { name = name };
                shaders[name] = shader;
            }
            return shader;
        }

        internal static void Reset()
        {
            shaders.Clear();
        }
    }

    /// <summary>Per-renderer values over its materials; a colour never set reads as clear.</summary>
    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public Color GetColor(string name)
        {
            return colors.TryGetValue(name, out var value) ? value : Color.clear;
        }

        internal void CopyFrom(MaterialPropertyBlock source)
        {
            colors.Clear();
            if (source != null)
            {
                foreach (var pair in source.colors)
                {
                    colors[pair.Key] = pair.Value;
                }
            }
        }
    }
}
