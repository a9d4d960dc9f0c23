/*
 * Turns a sprite's quad mesh into a pie-shaped fill. Start caches the mesh bounds and the UV
 * rectangle taken from the first four UVs. Circle then rebuilds the mesh as a fan of triangles
 * around the centre that covers progress percent of a full turn. The Progress setter accepts
 * anything Convert.ToSingle handles, runs Start itself if no mesh is cached yet, and rebuilds only
 * when the value changes.
 */
using System;
using UnityEngine;

public class progressbar : MonoBehaviour
{
    private Mesh mesh;
    private tk2dSprite spr;

    public int segments = 200;
    public float progress = 100;
    private float _progress;
    public bool inverted = false;

    private Vector3 center;
    private float width, height;
    float[] xx, yy;
    float uv_width, uv_height;
    Vector2 uv_center;

    // Use this for initialization
    public void Start()
    {
        // Returns early once a mesh is cached, so a Start already run by the Progress setter is
        // not repeated by Unity.
        if (mesh) return;
        spr = (tk2dSprite)GetComponent(typeof(tk2dSprite));
        mesh = ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh;
        center = mesh.bounds.center;
        // Extents are half sizes, so unit sine and cosine values reach the edges of the bounds.
        width = mesh.bounds.extents.x;
        height = mesh.bounds.extents.y;
        xx = new float[] { mesh.uv[0].x, mesh.uv[1].x, mesh.uv[2].x, mesh.uv[3].x };
        yy = new float[] { mesh.uv[0].y, mesh.uv[1].y, mesh.uv[2].y, mesh.uv[3].y };
        uv_width = Mathf.Max(xx) - Mathf.Min(xx);
        uv_height = Mathf.Max(yy) - Mathf.Min(yy);
        uv_center = new Vector2(Mathf.Min(xx) + uv_width / 2, Mathf.Min(yy) + uv_height / 2);
    }

    public void Circle()
    {
        progress = Mathf.Clamp(progress, 0, 100);
        segments = Mathf.Clamp(segments, 3, 400);
        float segmentsF = segments;

        int p;
        float deg = (float)360 / (float)segments;

        // For example, 200 segments at 25 percent give segs = 50. That means 52 vertices, 150
        // triangle indices and a 90 degree sweep at 1.8 degrees per step. Progress 0 gives two
        // vertices and no triangles.
        int segs = (int)(segmentsF * progress / 100);

        Vector3[] vertices = new Vector3[segs + 2]; /// в любом случае нужно генерить segments + 1 вершин + 1 будет стоять в центре.
        Vector3[] normales = new Vector3[segs + 2];
        Color[] colors = new Color[segs + 2];
        Vector2[] uv = new Vector2[segs + 2];

        int[] triangles = new int[segs * 3];

        vertices[0] = center;
        uv[0] = uv_center;
        for (p = 1; p <= segs + 1; p++) //// сначала генерим все необходимые вершины.
        {
            // The angle is measured from +Y with positive X, so the sweep starts at the top and
            // turns clockwise; inverted mirrors it to run counter-clockwise.
            float X1 = (float)Math.Sin((double)(p - 1) * deg * Math.PI / 180);
            float Y1 = (float)Math.Cos((double)(p - 1) * deg * Math.PI / 180);
            if (inverted)
                X1 *= -1;
            vertices[p] = new Vector3(X1 * width, Y1 * height, 0) + center;
            uv[p] = new Vector2(uv_center.x + X1 * uv_width / 2, uv_center.y + Y1 * uv_height / 2); /// UV цикл
            // The last vertex only closes the previous triangle, and this check keeps its index
            // out of the triangle array.
            if ((p - 1) * 3 + 2 < triangles.Length)
            {
                triangles[(p - 1) * 3] = 0; /// треугольники создаются перемещаясь по часовой стрелке
                if (inverted)
                {
                    // Mirroring X reverses the winding, so the last two indices are swapped to
                    // keep the triangles facing the same way.
                    triangles[(p - 1) * 3 + 1] = p + 1;
                    triangles[(p - 1) * 3 + 2] = p + 0;
                }
                else
                {
                    triangles[(p - 1) * 3 + 1] = p + 0;
                    triangles[(p - 1) * 3 + 2] = p + 1;
                }
            }
        }

        for (p = 0; p < normales.Length; p++)
        {
            normales[p] = Vector3.up;
            // The sprite colour is copied into the vertices only when Circle runs, so later colour
            // changes appear only after the next rebuild.
            colors[p] = spr.color;
        }

        // The mesh is cleared and vertices are assigned before triangles, so the new indices never
        // point past a stale, shorter vertex array.
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uv;
        mesh.colors = colors;
        mesh.normals = normales;

        _progress = progress;
    }

    public object Progress
    {
        set
        {
            if (!mesh)
                Start();

            // If the value equals the current progress, no rebuild happens; this includes the
            // default of 100 on the first call.
            if (progress == Convert.ToSingle(value))
                return;

            progress = Convert.ToSingle(value);
            Circle();
        }
    }
}
