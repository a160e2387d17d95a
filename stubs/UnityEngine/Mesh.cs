// Stand-in for UnityEngine.Mesh, MeshFilter and PrimitiveType: the mesh data kept in memory; nothing is drawn.
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = Array.Empty<Vector3>();
        Vector2[] m_Uv = Array.Empty<Vector2>();
        Vector2[] m_Uv2 = Array.Empty<Vector2>();
        Vector3[] m_Normals = Array.Empty<Vector3>();
        Vector4[] m_Tangents = Array.Empty<Vector4>();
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

        // Nothing here adds blend shapes to a mesh.
        public int blendShapeCount => 0;

        public int[] triangles
        {
            get => (int[])m_Triangles.Clone();
            set => m_Triangles = (int[])value.Clone();
        }

        public Vector2[] uv2
        {
            get => (Vector2[])m_Uv2.Clone();
            set => m_Uv2 = (Vector2[])value.Clone();
        }

        public Vector3[] normals
        {
            get => (Vector3[])m_Normals.Clone();
            set => m_Normals = (Vector3[])value.Clone();
        }

        public Vector4[] tangents
        {
            get => (Vector4[])m_Tangents.Clone();
            set => m_Tangents = (Vector4[])value.Clone();
        }

        public void Clear()
        {
            m_Vertices = Array.Empty<Vector3>();
            m_Uv = Array.Empty<Vector2>();
            m_Uv2 = Array.Empty<Vector2>();
            m_Normals = Array.Empty<Vector3>();
            m_Tangents = Array.Empty<Vector4>();
            m_Triangles = Array.Empty<int>();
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
