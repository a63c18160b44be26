// Stand-in for Unity's Texture, Texture2D, TextureFormat, RenderTexture and Graphics: textures are plain pixel buffers, row 0 at the bottom (engine stand-in written for this project, not Unity's code).
using System;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public abstract class Texture : Object
    {
        [NonSerialized] internal int w, h;

        public int width => w;
        public int height => h;

        // The texture's pixel buffer, width * height, row by row from the bottom.
        internal abstract Color[] Pixels { get; }

        internal int Index(int x, int y) => Math.Clamp(y, 0, h - 1) * w + Math.Clamp(x, 0, w - 1);
    }

    public class Texture2D : Texture
    {
        [NonSerialized] readonly Color[] pixels;

        public TextureFormat format { get; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException($"Texture2D size must be positive: {width}x{height}");
            w = width;
            h = height;
            format = textureFormat;
            pixels = new Color[width * height];
        }

        internal override Color[] Pixels => pixels;

        public Color GetPixel(int x, int y) => pixels[Index(x, y)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            pixels[y * w + x] = color;
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();

        // The stand-in keeps one copy of the pixels, so there is nothing to upload.
        public void Apply() { }

        // Reads the rectangle of RenderTexture.active into this texture at (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var rt = RenderTexture.active;
            if (rt == null) return;   // the screen is not modelled
            int sx = (int)source.x, sy = (int)source.y, sw = (int)source.width, sh = (int)source.height;
            if (sx < 0 || sy < 0 || sx + sw > rt.width || sy + sh > rt.height)
                Debug.LogError($"Trying to read pixels out of bounds: {source} of a {rt.width}x{rt.height} target.");
            var src = rt.Pixels;
            for (int y = 0; y < sh; y++)
                for (int x = 0; x < sw; x++)
                {
                    int fx = sx + x, fy = sy + y, tx = destX + x, ty = destY + y;
                    if (fx < 0 || fy < 0 || fx >= rt.width || fy >= rt.height || tx < 0 || ty < 0 || tx >= w || ty >= h) continue;
                    pixels[ty * w + tx] = src[fy * rt.width + fx];
                }
        }
    }

    public class RenderTexture : Texture
    {
        [NonSerialized] Color[] pixels;

        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException($"RenderTexture size must be positive: {width}x{height}");
            w = width;
            h = height;
            this.depth = depth;
        }

        public bool IsCreated() => pixels != null;

        public bool Create()
        {
            pixels ??= new Color[w * h];
            return true;
        }

        // Frees the pixels; the next use creates them again, cleared.
        public void Release() => pixels = null;

        // Created on first use, as Unity does.
        internal override Color[] Pixels => pixels ??= new Color[w * h];

        // Used by the Camera stand-in: a render fills the target with the clear colour.
        internal void Clear(Color color) => Array.Fill(Pixels, color);
    }

    public static class Graphics
    {
        public static void CopyTexture(Texture src, Texture dst)
        {
            if (src == null || dst == null) throw new ArgumentNullException(src == null ? nameof(src) : nameof(dst));
            if (src.width != dst.width || src.height != dst.height)
            {
                Debug.LogError($"Graphics.CopyTexture called with mismatching texture sizes ({src.width}x{src.height} to {dst.width}x{dst.height}).");
                return;
            }
            Array.Copy(src.Pixels, dst.Pixels, src.Pixels.Length);
        }

        // Copies source into dest, scaled by nearest pixel, and makes dest the active render target.
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            RenderTexture.active = dest;
            if (dest == null) return;   // the screen is not modelled
            var from = source.Pixels;
            var to = dest.Pixels;
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    to[y * dest.width + x] = from[source.Index(x * source.width / dest.width, y * source.height / dest.height)];
        }
    }
}
