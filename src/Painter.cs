/*
 * Paints onto render textures on the CPU. Each operation copies the target's pixels into one
 * shared scratch Texture2D, edits them as a Color array, then writes them back with Apply and
 * Graphics.Blit. A stroke is ClickDraw first, which sets a per-stroke brush texture, scale and
 * optional material and stamps once. Any number of Drawing calls follow, joined through lastPoint,
 * and EndDraw drops the per-stroke brush. ClearCanvas, ResetCanvas and DrawRT2OtherRT rewrite
 * whole textures through the same read and upload path.
 */
using UnityEngine;

/// <summary>
/// A canvas painted on the CPU: the object's RectTransform rect (or else its renderer's bounds)
/// maps screen points onto its render textures. Brush stamps are penColor times the brush
/// texture, scaled by brushScale; strokes join stamps into lines, and isErase wipes instead.
/// Each change reads the texture's pixels back, changes them and blits them in again.
/// </summary>
public class Painter : MonoBehaviour
{
    /// <summary>
    /// With DrawLine, successive Drawing calls are joined by interpolated stamps. With DrawPoint,
    /// each call stamps only at its own position.
    /// </summary>
    public enum PaintType
    {
        DrawLine,
        DrawPoint,
    }

    public Material penMat;
    public Color penColor = Color.white;
    public float brushScale = 1f;
    public bool isErase;
    public PaintType paintType = PaintType.DrawLine;
    public RenderTexture renderTexture;
    public RenderTexture renderTexture2;
    public Material canvasMat2;
    public Texture2D sourceTex;

    private Texture brushTex;
    /// <summary>
    /// Values below zero mean no per-stroke scale, so PrepareBrush uses brushScale instead;
    /// ClickDraw sets it and EndDraw puts it back to -1.
    /// </summary>
    private float strokeScale = -1;
    private Color[] brush;
    private int brushW, brushH;
    /// <summary>
    /// Pixel position of the previous stamp in the current stroke; null makes the next Drawing
    /// stamp a single point.
    /// </summary>
    private Vector2? lastPoint;
    /// <summary>
    /// Reused for every read and upload; alternating between targets of different sizes makes
    /// Scratch allocate a new texture each time.
    /// </summary>
    private Texture2D scratch;

    public void ClickDraw(Vector3 screenPos, Camera camera, Texture brushTexture, float scale, Material material, RenderTexture target)
    {
        brushTex = brushTexture;
        strokeScale = scale;
        if (material != null)
            penMat = material;
        // Cleared so the click starts a new stroke instead of joining the previous one.
        lastPoint = null;
        Drawing(screenPos, camera, target);
    }

    /// <summary>
    /// Stamps the brush at screenPos; with joinLast (and paintType DrawLine) the stamps run on from
    /// the stroke's last point. endStroke ends the stroke after this stamp.
    /// </summary>
    public void Drawing(Vector3 screenPos, Camera camera, RenderTexture target, bool joinLast = true, bool endStroke = false)
    {
        // ToPixel fails only when there is neither a RectTransform nor a Renderer, or the screen
        // point cannot be projected onto the rect; points off the canvas go on and Stamp clips
        // them.
        if (target == null || !ToPixel(screenPos, camera, target, out var p))
            return;
        var buf = Pixels(target);
        // The brush is rebuilt on every call, so changes to penColor or brushScale show on the
        // next stamp.
        PrepareBrush();
        if (joinLast && paintType == PaintType.DrawLine && lastPoint.HasValue)
        {
            Vector2 from = lastPoint.Value;
            // Example: a 32x32 brush gives step 8, so a 40-pixel move gives n = 5 stamps at 1/5 to
            // 5/5; starting at i = 1 leaves the previous point unstamped, and an unmoved point
            // gives n = 0, stamping nothing.
            float step = Mathf.Max(1f, Mathf.Min(brushW, brushH) / 4f);
            int n = Mathf.CeilToInt(Vector2.Distance(from, p) / step);
            for (int i = 1; i <= n; i++)
                Stamp(buf, target, Vector2.Lerp(from, p, (float)i / n));
        }
        else
        {
            Stamp(buf, target, p);
        }
        lastPoint = endStroke ? (Vector2?)null : p;
        Upload(target, buf);
    }

    public void EndDraw()
    {
        // Afterwards the brush falls back to penMat's main texture and brushScale.
        lastPoint = null;
        brushTex = null;
        strokeScale = -1;
    }

    public void ClearCanvas()
    {
        ClearCanvas(renderTexture);
        ClearCanvas(renderTexture2);
    }

    public void ClearCanvas(RenderTexture target)
    {
        if (target == null)
            return;
        // A fresh Color array is all zeros, so the canvas becomes transparent black.
        Upload(target, new Color[target.width * target.height]);
    }

    /// <summary>
    /// Puts sourceTex, stretched to fit, back on renderTexture.
    /// </summary>
    public void ResetCanvas()
    {
        if (renderTexture == null || sourceTex == null)
            return;
        // GetPixels needs sourceTex to be readable.
        var src = sourceTex.GetPixels();
        int w = renderTexture.width, h = renderTexture.height, sw = sourceTex.width, sh = sourceTex.height;
        var buf = new Color[w * h];
        // Nearest-neighbour scaling by integer division: with w = 512 and sw = 256, x = 3 reads
        // source column 3 * 256 / 512 = 1.
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
                buf[y * w + x] = src[y * sh / h * sw + x * sw / w];
        Upload(renderTexture, buf);
    }

    /// <summary>
    /// Lays source over target (alpha blending, stretched to fit), tinted by the material's colour.
    /// </summary>
    public void DrawRT2OtherRT(RenderTexture source, RenderTexture target, Material material)
    {
        if (source == null || target == null)
            return;
        var src = Pixels(source);
        var dst = Pixels(target);
        // The tint multiplies alpha too, so a translucent material colour fades the whole overlay.
        Color tint = material != null ? material.color : Color.white;
        int w = target.width, h = target.height, sw = source.width, sh = source.height;
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
                dst[y * w + x] = Over(src[y * sh / h * sw + x * sw / w] * tint, dst[y * w + x]);
        Upload(target, dst);
    }

    private bool ToPixel(Vector3 screenPos, Camera camera, RenderTexture target, out Vector2 p)
    {
        p = Vector2.zero;
        Vector2 uv;
        var rect = transform as RectTransform;
        if (rect != null)
        {
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenPos, camera, out var local))
                return false;
            Rect r = rect.rect;
            // Example: a rect with xMin -100 and width 200 maps local.x 0 to u 0.5, which is pixel
            // 256 on a 512-wide target.
            uv = new Vector2((local.x - r.xMin) / r.width, (local.y - r.yMin) / r.height);
        }
        else
        {
            var rend = GetComponent<Renderer>();
            if (rend == null)
                return false;
            if (camera == null)
                camera = Camera.main;
            Bounds b = rend.bounds;
            // Uses the camera depth of the bounds centre, so the unprojected point lies at that
            // depth. Only its x and y are then compared with the bounds.
            screenPos.z = camera.WorldToScreenPoint(b.center).z;
            Vector3 w = camera.ScreenToWorldPoint(screenPos);
            uv = new Vector2((w.x - b.min.x) / b.size.x, (w.y - b.min.y) / b.size.y);
        }
        p = new Vector2(uv.x * target.width, uv.y * target.height);
        return true;
    }

    private void PrepareBrush()
    {
        // A brush texture that is not a Texture2D casts to null and gives the round brush.
        var tex = (brushTex != null ? brushTex : penMat != null ? penMat.mainTexture : null) as Texture2D;
        float scale = strokeScale >= 0 ? strokeScale : brushScale;
        // Example: a 64-pixel texture at scale 0.5 gives 32; without a texture the base size is
        // 16, and the result is never below 1.
        int bw = Mathf.Max(1, Mathf.RoundToInt((tex != null ? tex.width : 16) * scale));
        int bh = Mathf.Max(1, Mathf.RoundToInt((tex != null ? tex.height : 16) * scale));
        var src = tex != null ? tex.GetPixels() : null;
        brush = new Color[bw * bh];
        brushW = bw;
        brushH = bh;
        for (int y = 0; y < bh; y++)
        {
            for (int x = 0; x < bw; x++)
            {
                Color c;
                if (src != null)
                {
                    c = src[y * tex.height / bh * tex.width + x * tex.width / bw];
                }
                else
                {
                    // Without a brush texture: a round brush.
                    float dx = (x + 0.5f) / bw - 0.5f, dy = (y + 0.5f) / bh - 0.5f;
                    // dx and dy run from -0.5 to 0.5, so a radius of 0.5 (squared, 0.25) fills the
                    // brush box, making an ellipse when bw and bh differ.
                    c = dx * dx + dy * dy <= 0.25f ? Color.white : Color.clear;
                }
                // penColor multiplies alpha as well, so its alpha scales the brush's coverage.
                brush[y * bw + x] = c * penColor;
            }
        }
    }

    private void Stamp(Color[] buf, RenderTexture target, Vector2 centre)
    {
        int w = target.width, h = target.height;
        // Centres the brush: a 16-wide brush at x 100 starts at column 92.
        int x0 = Mathf.RoundToInt(centre.x - brushW / 2f), y0 = Mathf.RoundToInt(centre.y - brushH / 2f);
        for (int y = 0; y < brushH; y++)
        {
            int ty = y0 + y;
            if (ty < 0 || ty >= h)
                continue;
            for (int x = 0; x < brushW; x++)
            {
                int tx = x0 + x;
                if (tx < 0 || tx >= w)
                    continue;
                Color b = brush[y * brushW + x];
                int i = ty * w + tx;
                if (isErase)
                    buf[i].a *= 1 - b.a;
                else
                    buf[i] = Over(b, buf[i]);
            }
        }
    }

    /// <summary>
    /// Porter-Duff "over" on straight (unpremultiplied) colours. Example: white at alpha 0.5 over
    /// opaque black gives alpha 1 and colour 0.5 grey; zero total alpha returns clear instead of
    /// dividing by zero.
    /// </summary>
    private static Color Over(Color src, Color dst)
    {
        float a = src.a + dst.a * (1 - src.a);
        if (a <= 0)
            return Color.clear;
        Color c = (src * src.a + dst * (dst.a * (1 - src.a))) / a;
        c.a = a;
        return c;
    }

    private Color[] Pixels(RenderTexture rt)
    {
        var tex = Scratch(rt);
        var old = RenderTexture.active;
        RenderTexture.active = rt;
        // ReadPixels copies from the active render texture, which is why rt is activated first and
        // the previous one restored.
        tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        RenderTexture.active = old;
        return tex.GetPixels();
    }

    private void Upload(RenderTexture rt, Color[] buf)
    {
        var old = RenderTexture.active;
        var tex = Scratch(rt);
        tex.SetPixels(buf);
        tex.Apply();
        // Blit changes the active render target, so the one saved beforehand is restored.
        Graphics.Blit(tex, rt);
        RenderTexture.active = old;
    }

    private Texture2D Scratch(RenderTexture rt)
    {
        if (scratch == null || scratch.width != rt.width || scratch.height != rt.height)
            scratch = new Texture2D(rt.width, rt.height);
        return scratch;
    }
}
