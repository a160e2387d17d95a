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
