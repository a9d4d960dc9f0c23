/*
 * Draws waypoint edges with immediate-mode GL into off-screen textures and hands the results to
 * the game. A caller queues a path with RenderGLpath, and the next OnPostRender starts the Render
 * coroutine. Render clears a temporary render texture, draws each edge as a thick quad with round
 * caps and an ellipse at each endpoint, reads the pixels into a Texture2D and passes it to
 * GameController. The postrender and animating flags are the shared state that makes each request
 * render once and keeps two renders from overlapping. Border separately stamps random sprites
 * along the road path into a 1920x1080 texture and installs it as the background.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class GLPath : MonoBehaviour
{
            /// <summary>
            /// Set in Awake, so it refers to the most recently awakened component.
            /// </summary>
            [NonSerialized]
        public static GLPath instance;

        /// <summary>
        /// Any value assigned here is replaced in Start by a new material built from a shader found
        /// by name, and Render uses that material for every line and circle.
        /// </summary>
        public Material material;
        /// <summary>
        /// True from the start of a Render coroutine until its end, so a second Render started in
        /// between exits at once.
        /// </summary>
        private bool animating;
        /// <summary>
        /// Set by RenderGLpath and cleared as soon as Render begins, so each request produces a
        /// single render.
        /// </summary>
        private bool postrender;
        /// <summary>
        /// Filled by RenderGLpath and read by Render; width is a half-thickness, not the full line
        /// width.
        /// </summary>
        private Edge[] path;
        private float width;
        public Vector2 testp;

        /// <summary>
        /// Created the first time Border runs and reused on later calls.
        /// </summary>
        private Material m_Material;

        public virtual void Awake()
    {
        instance = this;
    }
        public virtual void Start() => material = new Material(Shader.Find("tk2d/BlendVertexColor"));

    public virtual void OnPostRender() // fires when all rendering is complete
    {
        if (!postrender) return;
        // Only a request still pending from RenderGLpath starts a render here.
        StartCoroutine(Render());
    }

    /// <summary>
    /// Nothing is drawn here; the stored edges wait for the next OnPostRender.
    /// </summary>
    public virtual void RenderGLpath(Edge[] _path, float _width)
    {
        path = _path;
        width = _width;
        postrender = true;
    }

    public virtual IEnumerator Render()
    {
        if (animating) yield break;
        animating = true;

        postrender = false;
        // The readback texture takes the screen size, while the drawing below uses a fixed
        // 1366x768 pixel space.
        int w = Screen.width;
        int h = Screen.height;
        RenderTexture renderTexture = RenderTexture.GetTemporary(w, h);

        // ReadPixels copies from whichever render texture is active, so this one has to stay
        // active until the readback.
        RenderTexture.active = renderTexture;

        yield return new WaitForEndOfFrame();

        GL.PushMatrix();
        GL.LoadPixelMatrix(0f, 1366f, 768f, 0f);
        GL.Clear(true, true, Color.black);
        material.SetPass(0);
        GL.Color(Color.white);
        for (int i = 0; i < path.Length; i++)
        {
            Vector2 p1 = new Vector2();
            Vector2 p2 = new Vector2();
            // Positions are centred by adding 683 and 384, half of 1366 and 768, and y is negated,
            // so Pos (100, 50) becomes pixel (783, 334).
            if (path[i].from != null) p1 = new Vector2(683 + path[i].from.Pos.x, 384 - path[i].from.Pos.y);
            if (path[i].to != null) p2 = new Vector2(683 + path[i].to.Pos.x, 384 - path[i].to.Pos.y);

            // An edge without a to end draws only the ellipse at its from end, so from must be set
            // here because its fields are read without a check.
            if (path[i].to == null)
            {
                // The ellipse is pathRadius wide and 0.7 of that tall. It is centred on the point
                // shifted by pathDx and pathDy in pixel space, so a positive pathDy moves it down.
                drawcircle((Vector3)(p1 + new Vector2(path[i].from.pathDx, path[i].from.pathDy)), path[i].from.pathRadius, (object)(path[i].from.pathRadius * 0.7f));

            }
            else
            {
                // Edges whose two ends are both marked pathBreak are left out entirely: no line,
                // no caps and no ellipses.
                if (path[i].from.pathBreak && path[i].to.pathBreak)
                    continue;
                // drawline offsets each side by width, and the caps at both ends use width as
                // their radius, so consecutive edges meet without gaps.
                drawline((float)p1.x, (float)p1.y, (float)p2.x, (float)p2.y, width);
                drawcircle((Vector3)p1, width);
                drawcircle((Vector3)p2, width);

                drawcircle((Vector3)(p1 + new Vector2(path[i].from.pathDx, path[i].from.pathDy)), path[i].from.pathRadius, (object)(path[i].from.pathRadius * 0.7f));

                drawcircle((Vector3)(p2 + new Vector2(path[i].to.pathDx, path[i].to.pathDy)), path[i].to.pathRadius, (object)(path[i].to.pathRadius * 0.7f));
            }

        }
        GL.PopMatrix();

        Texture2D newTexture = new Texture2D(w, h, TextureFormat.ARGB32, false);
        newTexture.ReadPixels(new Rect(0, 0, w, h), 0, 0);
        newTexture.Apply(false);


        // The active target is cleared and the temporary texture released only after the pixels
        // have been copied out.
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(renderTexture);

        // The finished texture goes to GameController only when the editor's TexturePath flag is
        // set.
        if (EditorController.instance.TexturePath) GameController.instance.UpdateTexturePath(newTexture);

        animating = false;
    }

    public virtual void drawcircle(Vector3 center, float radius)
    {
        // Passing the radius as the vertical radius too gives a true circle.
        drawcircle(center, radius, (object)radius);
    }
    /// <summary>
    /// Draws a fan of 36 triangles, 10 degrees each, around the centre.
    /// </summary>
    public virtual void drawcircle(Vector3 center, float radiusX, object radiusY)
    {
        GL.Begin(GL.TRIANGLES);

        float degrees;

        for (degrees = 0; degrees < 360; degrees += 10)
        {
            GL.Vertex3(center.x, center.y, center.z);
            // radiusY is an object, so its product and sum go through Boo runtime operator
            // dispatch before being unboxed to float. x uses sine and y uses cosine, so at 0
            // degrees the outer vertex sits at (center.x, center.y + radiusY).
            GL.Vertex3(Mathf.Sin(degrees * Mathf.Deg2Rad) * radiusX + center.x, RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Multiply", Mathf.Cos(degrees * Mathf.Deg2Rad), radiusY), center.y)), center.z);
            GL.Vertex3(Mathf.Sin((degrees + 10) * Mathf.Deg2Rad) * radiusX + center.x, RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Multiply", Mathf.Cos((degrees + 10) * Mathf.Deg2Rad), radiusY), center.y)), center.z);
        }

        GL.End();

    }


    public virtual void drawline(float x1, float y1, float x2, float y2, float thickness)
    {
        GL.Begin(GL.QUADS);
        Vector3[] point = new Vector3[4];
        // Each corner is pushed a distance of thickness along the perpendicular. For (0,0) to
        // (10,0) with thickness 2, the angle is 0 and the corners are (0,2), (0,-2), (10,-2) and
        // (10,2).
        float angle = Mathf.Atan2(y2 - y1, x2 - x1);
        point[0].x = x1 + thickness * Mathf.Cos((float)(angle + 90.0 * Mathf.Deg2Rad));
        point[0].y = y1 + thickness * Mathf.Sin((float)(angle + 90.0 * Mathf.Deg2Rad));
        point[1].x = x1 + thickness * Mathf.Cos((float)(angle - 90.0 * Mathf.Deg2Rad));
        point[1].y = y1 + thickness * Mathf.Sin((float)(angle - 90.0 * Mathf.Deg2Rad));
        point[2].x = x2 + thickness * Mathf.Cos((float)(angle - 90.0 * Mathf.Deg2Rad));
        point[2].y = y2 + thickness * Mathf.Sin((float)(angle - 90.0 * Mathf.Deg2Rad));
        point[3].x = x2 + thickness * Mathf.Cos((float)(angle + 90.0 * Mathf.Deg2Rad));
        point[3].y = y2 + thickness * Mathf.Sin((float)(angle + 90.0 * Mathf.Deg2Rad));
        draw_polygon(point);
        GL.End();

    }

    /// <summary>
    /// Only emits vertices, so the caller must open GL.Begin before it and close it with GL.End.
    /// </summary>
    public virtual void draw_polygon(Vector3[] p)
    {
        for (int i = 0; i < p.Length; i++)
            GL.Vertex3(p[i].x, p[i].y, p[i].z);
    }




    /// <summary>
    /// Ping-pongs between source and a 1366x768 temporary texture, applying the material twice per
    /// iteration, and returns source itself with the result in it. Zero iterations leave it
    /// untouched.
    /// </summary>
    public virtual RenderTexture Blur(RenderTexture source, int iterations)
    {
        var buffer = source;
        Material mat = new Material(Shader.Find("Blur"));

        // Released before returning, so only source carries the output.
        RenderTexture dest = RenderTexture.GetTemporary(1366, 768);

        for (int i = 0; i < iterations; i++)
        {

            Graphics.SetRenderTarget(dest);
            GL.Clear(true, true, Color.black);
            Graphics.Blit(buffer, dest, mat);

            Graphics.SetRenderTarget(buffer);
            GL.Clear(true, true, Color.black);
            Graphics.Blit(dest, buffer, mat);

        }

        RenderTexture.ReleaseTemporary(dest);

        return buffer;
    }

    public virtual void Border(Sprite[] textures)
    {
        if (!m_Material) m_Material = new Material(Shader.Find("tk2d/BlendVertexColor"));

        int texWidth = 1920;
        int texHeight = 1080;

        var renderTex = new RenderTexture(texWidth, texHeight, 24, RenderTextureFormat.ARGB32);
        renderTex.anisoLevel = 0;
        renderTex.filterMode = FilterMode.Point;

        RenderTexture.active = renderTex;
        GL.PushMatrix();
        GL.LoadPixelMatrix(0f, texWidth, texHeight, 0f);
        // Pixels that no sprite covers keep this half-transparent green.
        GL.Clear(true, true, new Color(0, 1, 0, 0.5f));

        // Uses the same 683/384 centring and y flip as Render.
        Edge[] path = WayPointsController.instance.GetRoadPath();

        for (int i = 0; i < path.Length; i++)
        {
            Vector2 p1 = new Vector2();
            Vector2 p2 = new Vector2();
            if (path[i].from != null) p1 = new Vector2(683 + path[i].from.Pos.x, 384 - path[i].from.Pos.y);
            if (path[i].to != null) p2 = new Vector2(683 + path[i].to.Pos.x, 384 - path[i].to.Pos.y);
            if (path[i].to == null) continue;
            if (path[i].from.pathBreak && path[i].to.pathBreak)
                continue;

            Vector2 from = p1, to = p2;
            // The endpoints are swapped when needed so stamping always walks from the lower-y end
            // to the higher-y one.
            if (p1.y > p2.y)
            {
                p1 = to;
                p2 = from;
                from = p1;
                to = p2;
            }
            // Stops only when from equals to exactly. A 100-unit edge gets stamps at 0, 30, 60 and
            // 90 and then snaps to the end without a stamp there; a zero-length edge gets none.
            while (from != to)
            {
                // textures must not be empty, since one entry is picked at random for each stamp.
                int t = (int)(UnityEngine.Random.value * textures.Length);
                Sprite texture = (Sprite)textures[t];
                // The sprite's bounds are placed at the current point and turned into screen
                // corners through the main camera, then divided by 0.71.
                Vector3 corner1 = Camera.main.WorldToScreenPoint(from + (Vector2)texture.bounds.min) / 0.71f;
                Vector3 corner2 = Camera.main.WorldToScreenPoint(from + (Vector2)texture.bounds.max) / 0.71f;

                int texWidth2 = texture.texture.width;
                int texHeight2 = texture.texture.height;
                // The sprite's rect is converted into UV coordinates inside its atlas texture.
                Vector2 corner11 = new Vector2((float)texture.rect.min.x / texWidth2, texture.rect.min.y / texHeight2);
                Vector2 corner12 = new Vector2((float)texture.rect.max.x / texWidth2, texture.rect.max.y / texHeight2);

                bool firstX = true, firstY = true;

                m_Material.mainTexture = texture.texture;
                m_Material.SetPass(0);
                GL.Color(Color.white);
                GL.Begin(GL.QUADS);
                // With firstX and firstY both true, corner1 gets the rect's maximum UV and corner2
                // its minimum, so each stamp is mirrored on both axes.
                GL.MultiTexCoord(0, new Vector3(!firstX ? corner11.x : corner12.x, !firstY ? corner11.y : corner12.y, 0));
                GL.Vertex3(corner1.x, corner1.y, 0);
                GL.MultiTexCoord(0, new Vector3(!firstX ? corner11.x : corner12.x, !firstY ? corner12.y : corner11.y, 0));
                GL.Vertex3(corner1.x, corner2.y, 0);
                GL.MultiTexCoord(0, new Vector3(!firstX ? corner12.x : corner11.x, !firstY ? corner12.y : corner11.y, 0));
                GL.Vertex3(corner2.x, corner2.y, 0);
                GL.MultiTexCoord(0, new Vector3(!firstX ? corner12.x : corner11.x, !firstY ? corner11.y : corner12.y, 0));
                GL.Vertex3(corner2.x, corner1.y, 0);
                GL.End();

                from = Vector2.MoveTowards(from, to, 30);
            }



        }
        Texture2D newTexture = new Texture2D(texWidth, texHeight, TextureFormat.ARGB32, false);
        // Reads from renderTex, which is still the active render texture.
        newTexture.ReadPixels(new Rect(0, 0, texWidth, texHeight), 0, 0);
        newTexture.Apply(false);

        RenderTexture.active = null;
        UnityEngine.Object.Destroy(renderTex);
        GL.PopMatrix();

        ((SpriteRenderer)(object)GameController.instance.BackgroundImage.GetComponent((typeof(SpriteRenderer)))).sprite = Sprite.Create(newTexture, new Rect(0, 0, newTexture.width, newTexture.height), new Vector2(0.5f, 0.5f), 1);
        // Also puts the same pixels into the renderer material's _MainTex, through a second sprite
        // made from the same texture.
        GameController.instance.BackgroundImage.renderer.material.SetTexture("_MainTex", Sprite.Create(newTexture, new Rect(0, 0, newTexture.width, newTexture.height), new Vector2(0.5f, 0.5f), 1).texture);
    }

    public virtual void OnDrawGizmos()
    {
    }

}
