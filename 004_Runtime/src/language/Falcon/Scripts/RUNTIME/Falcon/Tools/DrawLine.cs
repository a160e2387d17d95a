/*
 * Draws named debug lines and rays both in the Scene view and in the camera image. Line and Ray
 * create or update a cLine per id in static dictionaries and also call Debug.DrawLine or
 * Debug.DrawRay. After the camera renders, OnPostRender draws every stored cLine with GL. Each
 * cLine clears its own flag after drawing, so a line appears again only if it is resubmitted
 * before the next render.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{
/// <summary>
/// OnPostRender is only called on scripts attached to a Camera, which is why this component
/// requires one.
/// </summary>
[RequireComponent(typeof(Camera))]
public class DrawLine : MonoBehaviour
{
    public static GameObject mGo;
    public static Dictionary<string, cLine> mLines  = new Dictionary<string, cLine>();
    public static Dictionary<string, cLine> mRay  = new Dictionary<string, cLine>();

    void Start()
    {
    }

    void Update()
    {
    }

    void OnPostRender()
    {
        ProcessAllLines();
    }

    public static void Line(string id, Vector3 from, Vector3 to, Color col)
    {
        if (mLines.ContainsKey(id))
        {
            mLines[id].SetFrom(from);
            mLines[id].SetTo(to);
            mLines[id].SetColor(col);
            // Re-arms the line for the next render, because Draw clears the flag after each draw.
            mLines[id].SetMustBeShowed(true);
        }
        else
        {
            // A new cLine starts with its flag set, so it shows on the next render.
            mLines.Add(id, new cLine(id,from,to,col));
        }
        Debug.DrawLine(from,to,col);
    }

    public static void Ray(string id, Vector3 from, Vector3 dir, Color col)
    {
        if (mRay.ContainsKey(id))
        {
            mRay[id].SetFrom(from);
            // The stored segment is dir times 1000, which is 1000 units long for a unit dir.
            // Debug.DrawRay below draws dir at its own length.
            mRay[id].SetTo(from+dir*1000);
            mRay[id].SetColor(col);
            mRay[id].SetMustBeShowed(true);
        }
        else
        {
            mRay.Add(id, new cLine( id, from, from+dir*1000, col ));
        }
        Debug.DrawRay(from,dir,col);
    }

    public static void ProcessAllLines()
    {
        foreach (KeyValuePair<string, cLine> kvp in mLines)
	    {
            kvp.Value.Draw();
        }
        foreach (KeyValuePair<string, cLine> kvp in mRay)
        {
            kvp.Value.Draw();
        }
    }

    public class cLine
    {
        string              id;
        Vector3             from;
        Vector3             to;
        Material            mat;
        Color               color;
        bool                mustBeShowed = true;

        public cLine(string _id, Vector3 _from, Vector3 _to, Color _col)
        {
            id = _id;
            from = _from;
            to = _to;
            color = _col;
            // Each cLine builds its own unlit material once. Later color changes only update
            // mat.color.
            Shader shader = Shader.Find("Unlit/Color");
            mat = new Material(shader);
            mat.color = color;
        }

        public void Draw()
        {
            if (!mustBeShowed) return;
            GL.PushMatrix();
            // SetPass(0) binds the material's first pass so the GL vertices below are drawn in its
            // color.
            mat.SetPass(0);
            GL.Begin(GL.LINES);
            // The endpoints are the world positions given to Line or Ray.
            GL.Vertex(from);
            GL.Vertex(to);
            GL.End();
            GL.PopMatrix();

            // Clearing the flag makes each submission show for exactly one render.
            mustBeShowed = false;
        }

        public void SetMustBeShowed(bool val)
        {
            mustBeShowed = val;
        }

        public void SetColor(Color c)
        {
            // Drawing uses only the material color, so this is the setting that takes effect.
            mat.color = c;
        }

        public void SetFrom(Vector3 f)
        {
            from = f;
        }

        public void SetTo(Vector3 t)
        {
            to = t;
        }
    }
}
}
