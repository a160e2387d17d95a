// Stand-in for UnityEngine.Mesh, MeshFilter and PrimitiveType: the mesh data kept in memory; nothing is drawn.
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = Array.Empty<Vector3>();
        Vector2[] m_Uv = Array.Empty<Vector2>();
        int[] m_Triangles = Array.Empty<int>();

        // As in Unity, the arrays are copied in and out.
        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set => m_Vertices = (Vector3[])value.Clone();
        }

        public Vector2[] uv
        {
            get => (Vector2[])m_Uv.Clone();
            set => m_Uv = (Vector2[])value.Clone();
        }

        public int[] triangles
        {
            get => (int[])m_Triangles.Clone();
            set => m_Triangles = (int[])value.Clone();
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        // The engine gives the filter its own copy of a shared mesh on first use; here the mesh is the filter's.
        public Mesh mesh
        {
            get => sharedMesh;
            set => sharedMesh = value;
        }
    }

    public enum PrimitiveType
    {
        Cube = 3
    }
}
