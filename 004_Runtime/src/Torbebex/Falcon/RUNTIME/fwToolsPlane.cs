/*
 * Builds textured plane meshes at runtime and later edits their vertices or UVs. The
 * createDynamicPlane overloads chain down to the last one, filling in a shader found by name, zero
 * subdivisions, and equal X and Y counts. That builder lays vertices column by column along X.
 * With no subdivisions, the four vertices are therefore bottom-left, upper-left, bottom-right and
 * upper-right, the order the four-vertex helpers below rely on. Helpers using MeshFilter.mesh or
 * Renderer.material edit the per-object copy Unity makes on first access.
 */
using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{
    public class fwToolsPlane
    {
        public static string GetName()
        {
            return "ToolsPlane";
        }

        public static string GetVersion()
        {
            return "v1.1";
        }

        public static string GetDate()
        {
            return "25-04-2017";
        }

        /// <summary>
        /// Create a new plane with custom size.
        /// </summary>
        /// <param name="posPivotCoordHom">position of the pivot in homogeneous coordinates (0->1)</param>
        public static GameObject createDynamicPlane(string name, Vector3 pos, Vector2 size, Rect uvRect, Texture tex,
            Vector2 posPivotCoordHom, eBuildUp buildUp)
        {
            // Shader.Find returns null when the shader is not available, and that null falls
            // through to the Transparent/Diffuse fallback in the full builder.
            var shader = Shader.Find("ICI/TransparentSelfIllum");
            return createDynamicPlane(name, pos, size, uvRect, tex, posPivotCoordHom, buildUp, shader);
        }

        public static GameObject createDynamicPlane(string name, Vector3 pos, Vector2 size, Rect uvRect, Texture tex,
            Vector2 posPivotCoordHom, eBuildUp buildUp, Shader shader)
        {
            return createDynamicPlane(name, pos, size, 0, uvRect, tex, posPivotCoordHom, buildUp, shader);
        }

        public static GameObject createDynamicPlane(string name, Vector3 pos, Vector2 size, int countSubVertex,
            Rect uvRect, Texture tex, Vector2 posPivotCoordHom, eBuildUp buildUp, Shader shader)
        {
            return createDynamicPlane(name, pos, size, countSubVertex, countSubVertex, uvRect, tex, posPivotCoordHom,
                buildUp, shader);
        }

        public static GameObject createDynamicPlane(string name, Vector3 pos, Vector2 size, int countSubVertexX,
            int countSubVertexY, Rect uvRect, Texture tex, Vector2 posPivotCoordHom, eBuildUp buildUp, Shader shader)
        {
            var newPlane = new GameObject(name);
            var mesh = newPlane.AddComponent<MeshFilter>();
            newPlane.AddComponent<MeshRenderer>();
            // The subdivision count is the number of inner vertex lines, so cells per row are one
            // more and vertices per row two more. With 0 the plane is one cell, 4 vertices and 2
            // triangles; with 2 on both axes it has 9 cells, 16 vertices, 18 triangles and 54
            // indices.
            var countXTri=countSubVertexX+1;
            var countXVertex=countSubVertexX+2;
            var countYTri=countSubVertexY+1;
            var countYVertex=countSubVertexY+2;
            
            int countTri = countXTri * countYTri;
            int countVertex = countXVertex * countYVertex;
            int countTriangles = countTri * 2;
            var Vertices = new Vector3[countVertex];
            var UVs = new Vector2[countVertex];
            var tangents = new Vector4[countVertex];
            var normals = new Vector3[countVertex];
            var Triangles = new int[countTriangles * 3];


            var nVect = Vector3.up;
            var tangent = new Vector4(0, 1, 0, 1);
            mesh.sharedMesh = new Mesh();
            mesh.sharedMesh.name = name + "Mesh";
            mesh.sharedMesh.Clear();
            // Extents come from a pivot given as a fraction of size. Pivot (0.5, 0.5) with size
            // (4, 2) spans X from -2 to 2 and Y from -1 to 1, while pivot (0, 0) spans 0 to size.
            var shiftedX = -posPivotCoordHom.x * size.x;
            var rightX = (1f - posPivotCoordHom.x) * size.x;
            var shiftedY = -posPivotCoordHom.y * size.y;
            var upY = (1f - posPivotCoordHom.y) * size.y;

            // Flips the pixel rect vertically inside the texture: height 256 with rect y 0 and
            // height 64 gives y 192. Rect is a struct, so the caller's copy is unchanged.
            if (tex)
                uvRect.y = tex.height - uvRect.y - uvRect.height;

            // Only the normal depends on this switch; vertex placement below uses XZ for
            // Horizontal and XY for any other value.
            switch (buildUp)
            {
                case eBuildUp.Horizontal:
                    nVect = new Vector3(0, 1, 0);
                    break;
                case eBuildUp.Vertical:
                    nVect = new Vector3(0, 0, 1);
                    break;
            }

            var stepX = (rightX - shiftedX) / countXTri;
            var stepY = (upY - shiftedY) / countYTri;
            // Without a texture, min is (1,1) and max (0,0), so interpolated UVs run from 1 down
            // to 0 and the stored 1 - u values cover 0 to 1.
            var minUV = new Vector2(1f, 1f);
            var maxUV = new Vector2(0f, 0f);

            if (tex != null)
            {
                minUV = new Vector2(uvRect.x / tex.width, uvRect.y / tex.height);
                maxUV = new Vector2((uvRect.x + uvRect.width) / tex.width, (uvRect.y + uvRect.height) / tex.height);
            }

            var stepUVx = (maxUV.x - minUV.x) / countXTri;
            var stepUVy = (maxUV.y - minUV.y) / countYTri;

            int v = 0;
            float currentPosition = shiftedX;
            float currentPositionUV = minUV.x;

            for (int i = 0; i < countXVertex; i++)
            {
                float currentPosition2 = shiftedY;
                float currentPositionUV2 = minUV.y;
                for (int j = 0; j < countYVertex; j++)
                {
                    Vertices[v] = (buildUp == eBuildUp.Horizontal)
                        ? new Vector3(currentPosition, 0, currentPosition2)
                        : new Vector3(currentPosition, currentPosition2, 0);
                    // Stored UVs are 1 minus the interpolated rect coordinate, so with a texture
                    // the first vertex gets 1 - minUV and the last 1 - maxUV.
                    UVs[v] = new Vector3(1 - currentPositionUV,
                        1 - currentPositionUV2);
                    normals[v] = nVect;
                    tangents[v] = tangent;
                    v++;
                    currentPosition2 += stepY;
                    currentPositionUV2 += stepUVy;
                }

                currentPosition += stepX;
                currentPositionUV += stepUVx;
            }

            int t = 0;
            for (int i = 0; i < countXTri; i++)
            {
                for (int j = 0; j < countYTri; j++)
                {
                    // Cell (i, j) uses corners k=(i,j), k2=(i,j+1), k3=(i+1,j+1) and k4=(i+1,j) in
                    // the column-major layout, split into triangles k-k2-k3 and k-k3-k4.
                    int k = ((i) * countYVertex) + j;
                    int k2 = ((i) * countYVertex) + j + 1;
                    int k3 = ((i + 1) * countYVertex) + j + 1;
                    int k4 = ((i + 1) * countYVertex) + j;
                    // The largest k3 is countXTri*countYVertex + countYTri, which equals
                    // countVertex - 1, so these modulos never change a value.
                    k3 %= countVertex;
                    k4 %= countVertex;
                    Triangles[t] = k;
                    Triangles[t + 1] = k2;
                    Triangles[t + 2] = k3;
                    Triangles[t + 3] = k;
                    Triangles[t + 4] = k3;
                    Triangles[t + 5] = k4;
                    
                    t += 6;
                }
            }

            // Vertices are assigned before triangles because Unity rejects triangle indices beyond
            // the current vertex count; the Clear above starts from an empty mesh.
            mesh.sharedMesh.vertices = Vertices;
            mesh.sharedMesh.uv = UVs;
            mesh.sharedMesh.uv2 = UVs;
            mesh.sharedMesh.normals = normals;
            mesh.sharedMesh.triangles = Triangles;
            mesh.sharedMesh.tangents = tangents;

            newPlane.transform.position = pos;
            if (shader == null)
                shader = Shader.Find("Transparent/Diffuse");

            // Each plane gets its own new Material, so changing one plane's texture or colors
            // leaves the others built here untouched.
            newPlane.GetComponent<Renderer>().sharedMaterial = new Material(shader);
            newPlane.GetComponent<Renderer>().sharedMaterial.mainTexture = tex;
            newPlane.GetComponent<Renderer>().sharedMaterial.SetColor("_Emission", Color.gray);
            newPlane.GetComponent<Renderer>().sharedMaterial.SetColor("_Color", Color.gray);
            newPlane.GetComponent<Renderer>().sharedMaterial.SetColor("_SpecColor", Color.black);
            return newPlane;
        }


        public static Vector3 getCorner(GameObject plane, int corner)
        {
            // Reads a local-space vertex by index from the per-object mesh; an index past the
            // vertex array throws.
            var cornerResult = (plane.GetComponent("MeshFilter") as MeshFilter).mesh.vertices[corner];
            return cornerResult;
        }

        // SET UV BOTH SIDE and
        public static void setUVPlane(GameObject plane, Rect uvRect)
        {
            // Renderer.material yields a per-object material copy, and the cast gives null when
            // the main texture is not a Texture2D.
            var tex = plane.GetComponent<Renderer>().material.mainTexture as Texture2D;
            setUVPlane(plane, uvRect, tex);
        }

        public static void setUVPlane(GameObject plane, Rect uvRect, Texture2D tex)
        {
            var mesh = plane.GetComponent("MeshFilter") as MeshFilter;
            var uv = new Vector2[mesh.mesh.vertices.Length];
            uvRect.y = tex.height - uvRect.y - uvRect.height;

            var posMin = new Vector2(uvRect.x / tex.width, uvRect.y / tex.height);
            var posMax = new Vector2((uvRect.x + uvRect.width) / tex.width, (uvRect.y + uvRect.height) / tex.height);
            // The grid side is recovered from the index count, assuming as many cells along Y as
            // along X: 54 indices give 9 cells, side 3, so 4x4 UVs. It matches only planes built
            // with equal X and Y subdivisions.
            var stepCount = (int)(Mathf.Sqrt((float)(mesh.mesh.triangles.Length / 6)));
            var countStep = stepCount + 1;
            var stepX = (posMax.x - posMin.x) / stepCount;
            var stepY = (posMax.y - posMin.y) / stepCount;
            var currentPosition = posMin.x;
            int v = 0;

            for (var a = 0; a < countStep; a++)
            {
                var currentPosition2 = posMin.y;
                for (var b = 0; b < countStep; b++)
                {
                    // Unlike the builder, these coordinates are written without the 1 - u flip,
                    // and the same array also becomes uv2.
                    uv[v] = new Vector3(currentPosition, currentPosition2);
                    v++;
                    currentPosition2 += stepY;
                }

                currentPosition += stepX;
            }

            mesh.mesh.uv = uv;
            mesh.mesh.uv2 = uv;
        }

        // SETUV2
        public static void setUV2Plane(GameObject plane, Rect uvRect)
        {
            var tex = plane.GetComponent<Renderer>().material.mainTexture as Texture2D;
            setUV2Plane(plane, uvRect, tex);
        }

        public static void setUV2Plane(GameObject plane, Rect uvRect, Texture2D tex)
        {
            var mesh = plane.GetComponent("MeshFilter") as MeshFilter;
            // Expects a four-vertex plane in the builder's column-major order, which is why
            // upper-left is index 1 and bottom-right index 2.
            var uv = new Vector2[4];
            uvRect.y = tex.height - uvRect.y - uvRect.height;
            var posMin = new Vector2(uvRect.x / tex.width, uvRect.y / tex.height);
            var posMax = new Vector2((uvRect.x + uvRect.width) / tex.width, (uvRect.y + uvRect.height) / tex.height);
            // Bottom-left
            uv[0] = new Vector2(posMin.x, posMin.y);
            // Bottom-right
            uv[2] = new Vector2(posMax.x, posMin.y);
            // Upper-right
            uv[3] = new Vector2(posMax.x, posMax.y);
            // Upper-left
            uv[1] = new Vector2(posMin.x, posMax.y);

            mesh.mesh.uv2 = uv;
        }

        // INIT UV
        public static void initUVPlane(GameObject plane)
        {
            var mesh = plane.GetComponent("MeshFilter") as MeshFilter;
            var uv = new Vector2[4];
            uv[0] = new Vector2(0, 0);
            uv[1] = new Vector2(0, 1);
            uv[2] = new Vector2(1, 0);
            uv[3] = new Vector2(1, 1);
            mesh.mesh.uv = uv;
        }

        // INIT UV2
        public static void initUV2Plane(GameObject plane)
        {
            var mesh = plane.GetComponent("MeshFilter") as MeshFilter;
            var uv = new Vector2[4];
            uv[0] = new Vector2(0, 0);
            uv[1] = new Vector2(0, 1);
            uv[2] = new Vector2(1, 0);
            uv[3] = new Vector2(1, 1);
            mesh.mesh.uv2 = uv;
        }

        public static void AdaptPlaneToFrustrum(GameObject plane, Camera cam, float dist)
        {
            var mesh = plane.GetComponent("MeshFilter") as MeshFilter;
            var vertices = mesh.mesh.vertices;
            // Bottom-left
            vertices[0] = cam.transform.InverseTransformPoint(cam.ViewportToWorldPoint(new Vector3(0f, 0f, dist)));
            // Upper-left
            vertices[1] = cam.transform.InverseTransformPoint(cam.ViewportToWorldPoint(new Vector3(0f, 1f, dist)));
            // Bottom-right
            vertices[2] = cam.transform.InverseTransformPoint(cam.ViewportToWorldPoint(new Vector3(1f, 0f, dist)));
            // Upper-right
            vertices[3] = cam.transform.InverseTransformPoint(cam.ViewportToWorldPoint(new Vector3(1f, 1f, dist)));
            // The corners are the viewport corners at distance dist, in camera space. z is zeroed
            // because the plane itself is moved dist along the camera's forward axis, so it
            // exactly fills the view there.
            vertices[0].z = 0;
            vertices[1].z = 0;
            vertices[2].z = 0;
            vertices[3].z = 0;
            mesh.mesh.vertices = vertices;
            // Assigning parent keeps the world pose, so local rotation and position are then set
            // to put the plane square in front of the camera.
            plane.transform.parent = cam.transform;
            plane.transform.localRotation = Quaternion.identity;
            plane.transform.localPosition = Vector3.forward * dist;
        }
    }
}
