// Stand-in for the Unity engine (UnityEngine): textures with real pixel arrays, blits. Not the engine's code.
using System;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    // Pixels are kept row by row from the bottom row up, as GetPixels hands them out.
    public class Texture : Object
    {
        internal Color[] px = new Color[0];
        internal int w, h;

        public int width { get { return w; } }
        public int height { get { return h; } }

        internal void Alloc(int width, int height, Color fill)
        {
            w = width;
            h = height;
            px = new Color[w * h];
            Array.Fill(px, fill);
        }

        // Wraps coordinates around, the default wrap mode.
        internal Color At(int x, int y)
        {
            if (w == 0 || h == 0) return Color.clear;
            return px[((y % h + h) % h) * w + (x % w + w) % w];
        }
    }

    public class Texture2D : Texture
    {
        // A new texture is grey until written.
        public Texture2D(int width, int height)
        {
            Alloc(width, height, new Color32(205, 205, 205, 205));
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
        }

        public Color GetPixel(int x, int y) { return At(x, y); }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < w && y < h) px[y * w + x] = color;
        }

        public Color[] GetPixels() { return (Color[])px.Clone(); }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < px.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, px, px.Length);
        }

        public Color32[] GetPixels32() { return Array.ConvertAll(px, c => (Color32)c); }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < px.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < px.Length; i++) px[i] = colors[i];
        }

        public void Apply()
        {
        }

        // Copies a rect of RenderTexture.active (pixels, origin bottom left) to destX, destY.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var rt = RenderTexture.active;
            if (rt == null) return;
            int sx = (int)source.x, sy = (int)source.y;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (sx + x >= 0 && sy + y >= 0 && sx + x < rt.w && sy + y < rt.h)
                        SetPixel(destX + x, destY + y, rt.px[(sy + y) * rt.w + sx + x]);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.depth = depth;
            Alloc(width, height, Color.clear);
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth)
        {
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }

        public bool Create() { return true; }

        public void Release()
        {
        }
    }

    public static class Graphics
    {
        // Copies source into dest, scaled by nearest pixel, and leaves dest active. The material's
        // shader is not run (none can be here): the pixels pass unchanged.
        public static void Blit(Texture source, RenderTexture dest)
        {
            RenderTexture.active = dest;
            if (dest == null || source == null || source.w == 0 || source.h == 0) return;
            var copy = (Color[])source.px.Clone();
            for (int y = 0; y < dest.h; y++)
                for (int x = 0; x < dest.w; x++)
                    dest.px[y * dest.w + x] = copy[(y * source.h / dest.h) * source.w + x * source.w / dest.w];
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            Blit(source, dest);
        }
    }
}
