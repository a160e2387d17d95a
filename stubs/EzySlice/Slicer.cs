// Stand-in for the maker's fork of EzySlice: cuts an object's mesh by a plane into two hulls, given as the Ninja game's pooled cut bodies.
using System.Collections.Generic;
using UnityEngine;

namespace EzySlice
{
    public static class SlicerExtensions
    {
        /// <summary>The two halves of the object's mesh on each side of the plane, or null when the plane misses the mesh.</summary>
        public static SlicedHull Slice(this GameObject obj, Vector3 position, Vector3 direction, Material crossSectionMaterial)
        {
            Mesh mesh = obj.GetComponent<MeshFilter>()?.sharedMesh;
            if (mesh == null || direction.sqrMagnitude == 0f)
                return null;
            Vector3 point = obj.transform.InverseTransformPoint(position);
            Vector3 normal = Quaternion.Inverse(obj.transform.rotation) * direction;
            var upper = new HullBuilder();
            var lower = new HullBuilder();
            Vector3[] vertices = mesh.vertices;
            int[] triangles = mesh.triangles;
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                var above = new List<Vector3>();
                var below = new List<Vector3>();
                for (int j = 0; j < 3; j++)
                {
                    Vector3 a = vertices[triangles[i + j]], b = vertices[triangles[i + (j + 1) % 3]];
                    float da = Vector3.Dot(a - point, normal), db = Vector3.Dot(b - point, normal);
                    (da >= 0f ? above : below).Add(a);
                    if (da >= 0f != db >= 0f)
                    {
                        Vector3 cut = a + (b - a) * (da / (da - db));
                        above.Add(cut);
                        below.Add(cut);
                    }
                }
                upper.AddPolygon(above);
                lower.AddPolygon(below);
            }
            return upper.empty || lower.empty ? null : new SlicedHull(upper.ToMesh(mesh.name + " upper"), lower.ToMesh(mesh.name + " lower"));
        }
    }

    public sealed class SlicedHull
    {
        readonly Mesh m_Upper;
        readonly Mesh m_Lower;

        internal SlicedHull(Mesh upper, Mesh lower)
        {
            m_Upper = upper;
            m_Lower = lower;
        }

        public CutBody CreateUpperHull(GameObject original, Material crossSectionMaterial) => Hull(m_Upper, original, crossSectionMaterial);

        public CutBody CreateLowerHull(GameObject original, Material crossSectionMaterial) => Hull(m_Lower, original, crossSectionMaterial);

        // A body of the Ninja game's pool, with the half mesh, the original's material and the cross-section's.
        static CutBody Hull(Mesh mesh, GameObject original, Material crossSectionMaterial)
        {
            CutBody body = NinjaSpawnerManager.instance.GetCutBody();
            body.meshFilter.mesh = mesh;
            body.meshRenderer.sharedMaterials = new[] { original.GetComponent<MeshRenderer>()?.sharedMaterials[0], crossSectionMaterial };
            return body;
        }
    }

    // The triangles of one side, as fans of the polygons the plane leaves.
    sealed class HullBuilder
    {
        readonly List<Vector3> m_Vertices = new List<Vector3>();
        readonly List<int> m_Triangles = new List<int>();

        public bool empty => m_Triangles.Count == 0;

        public void AddPolygon(List<Vector3> polygon)
        {
            for (int i = 1; i + 1 < polygon.Count; i++)
            {
                foreach (Vector3 v in new[] { polygon[0], polygon[i], polygon[i + 1] })
                {
                    m_Triangles.Add(m_Vertices.Count);
                    m_Vertices.Add(v);
                }
            }
        }

        public Mesh ToMesh(string name) => new Mesh { name = name, vertices = m_Vertices.ToArray(), triangles = m_Triangles.ToArray() };
    }
}
