// Stand-in for UnityEngine.Renderer, MeshRenderer and SkinnedMeshRenderer: which materials and mesh an object shows; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];

        public bool enabled { get; set; } = true;

        // As in Unity, material and materials give this renderer's own copies, made on first use; the shared ones stay as they are.
        public Material material
        {
            get => m_Materials.Length == 0 ? null : Instance(0);
            set
            {
                if (m_Materials.Length == 0)
                    m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material sharedMaterial
        {
            get => m_Materials.Length == 0 ? null : m_Materials[0];
            set => material = value;
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                    Instance(i);
                return sharedMaterials;
            }
            set => sharedMaterials = value;
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = (Material[])(value ?? Array.Empty<Material>()).Clone();
        }

        Material Instance(int index)
        {
            Material m = m_Materials[index];
            if (m != null && m.m_Owner != this)
                m_Materials[index] = m = new Material(m) { name = m.name + " (Instance)", m_Owner = this };
            return m;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = Array.Empty<Transform>();
        public bool updateWhenOffscreen { get; set; }
        public Bounds localBounds { get; set; }

        readonly Dictionary<int, float> m_BlendShapeWeights = new Dictionary<int, float>();

        /// <summary>
        /// Weights are kept by index with no check against the mesh, and nothing is deformed; Unity
        /// applies them to the mesh's blend shapes.
        /// </summary>
        public void SetBlendShapeWeight(int index, float value) => m_BlendShapeWeights[index] = value;

        public float GetBlendShapeWeight(int index) => m_BlendShapeWeights.TryGetValue(index, out float value) ? value : 0f;
    }
}
