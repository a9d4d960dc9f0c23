/*
 * Acts as a singleton camera component. Awake builds a blended vertex-colour line material, and
 * Gizmos_DrawLine draws segments with immediate-mode GL in the local space of the "/Level" object.
 * After each camera render it asks the waypoint controller to draw, and asks the editor controller
 * too while that is active. TakeScreenshot only stores a file name and raises a flag; the next
 * LateUpdate renders the camera into an off-screen texture, reads its pixels and writes them as a
 * JPEG.
 */
using System;
using UnityEngine;

public class lines : MonoBehaviour
{
    [NonSerialized]
    public static lines instance;

    Transform root;

    public Material lineMaterial;
    Material material;

    public bool takeScreenShot;
    string screenshotFilename;

    public void Awake()
    {
        instance = this;
        root = GameObject.Find("/Level").transform;
        material = new Material(Shader.Find("tk2d/BlendVertexColor"));
        lineMaterial = new Material(
            "Shader \"Lines/Colored Blended\" {" +
            "SubShader { Pass { " +
            " Blend SrcAlpha OneMinusSrcAlpha " +
            " ZWrite Off Cull Off Fog { Mode Off } " +
            " BindChannels {" +
            " Bind \"vertex\", vertex Bind \"color\", color }" +
            "} } }");
    }

    public void Gizmos_DrawLine(Line[] lines, Color color)
    {
        // The material pass has to be set before GL.Begin so that the lines use its blending.
        lineMaterial.SetPass(0);
        // Multiplying by the Level root's matrix lets Line coordinates be given relative to that
        // object.
        GL.MultMatrix(root.localToWorldMatrix);
        GL.Begin(GL.LINES);
        GL.Color(color);
        // Each Line adds two vertices, which GL.LINES turns into one separate segment; an empty
        // array draws nothing.
        foreach (Line line in lines)
        {
            GL.Vertex(line.from);
            GL.Vertex(line.to);
        }
        GL.End();
    }

    public void OnPostRender()
    {
        WayPointsController.instance.OnDrawGizmos1();

        if (EditorController.instance.Active)
            EditorController.instance.OnDrawGizmos1();
    }

    public void TakeScreenshot(string filename)
    {
        screenshotFilename = filename;
        takeScreenShot = true;
    }

    public void LateUpdate()
    {
        if (takeScreenShot)
        {
            int w = Screen.width;
            int h = Screen.height;

            RenderTexture screenTexture = new RenderTexture(w, h, 24);
            // While targetTexture is set, camera.Render draws into the texture, and ReadPixels
            // then reads from whatever RenderTexture.active holds.
            camera.targetTexture = screenTexture;
            Texture2D renderedTexture = new Texture2D(w, h, TextureFormat.RGB24, false);

            camera.Render();
            RenderTexture.active = screenTexture;
            renderedTexture.ReadPixels(new Rect(0, 0, w, h), 0, 0);

            // These two lines send the camera back to the screen and clear the active target
            // before the temporary texture is destroyed.
            camera.targetTexture = null;
            RenderTexture.active = null;
            Destroy(screenTexture);
            byte[] bytes = renderedTexture.EncodeToJPG();

            // WriteAllBytes replaces any existing file of the same name.
            System.IO.File.WriteAllBytes(screenshotFilename, bytes);
            // Clearing the flag means each TakeScreenshot request produces exactly one capture.
            takeScreenShot = false;
        }
    }
}

[Serializable]
public struct Line
{
    public Vector3 from;
    public Vector3 to;
}
