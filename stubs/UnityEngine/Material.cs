// Stand-in for UnityEngine.Material and Shader: a shader's name and the properties set on the material, kept; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Shader m_Shader;
        readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        // The renderer whose own copy this is (Renderer.material).
        [NonSerialized]
        internal Renderer m_Owner;

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        public Material(Material source) : this(source.m_Shader)
        {
            name = source.name;
            foreach (KeyValuePair<string, object> property in source.m_Properties)
                m_Properties[property.Key] = property.Value;
        }

        public void SetTexture(string name, Texture value) => m_Properties[name] = value;

        public void SetFloat(string name, float value) => m_Properties[name] = value;

        public void SetColor(string name, Color value) => m_Properties[name] = value;

        // A property never set reads as the shader's default, here zero.
        public float GetFloat(string name) => m_Properties.TryGetValue(name, out object value) ? (float)value : 0f;

        public Color color
        {
            get => m_Properties.TryGetValue("_Color", out object value) ? (Color)value : Color.white;
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => m_Properties.TryGetValue("_MainTex", out object value) ? (Texture)value : null;
            set => SetTexture("_MainTex", value);
        }

        public void SetTextureOffset(string name, Vector2 value) => m_Properties[name + "_Offset"] = value;

        public Vector2 GetTextureOffset(string name) => m_Properties.TryGetValue(name + "_Offset", out object value) ? (Vector2)value : Vector2.zero;

        public void SetTextureScale(string name, Vector2 value) => m_Properties[name + "_Scale"] = value;

        // Activates the pass for drawing: there is no graphics device.
        public bool SetPass(int pass) => true;
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out Shader shader))
                s_Shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }
}
