// Stand-in for Unity's Texture, Texture2D, TextureFormat, RenderTexture, Graphics and Rect: textures are plain pixel buffers, row 0 at the bottom (engine stand-in written for this project, not Unity's code).
using System;

namespace UnityEngine;

public enum TextureFormat { RGBA32 = 4 }

public abstract class Texture : Object
{
    internal Color[] pixels;

    public int width { get; protected set; }
    public int height { get; protected set; }

    // The pixel buffer, width * height, row by row from the bottom; made on first use.
    internal Color[] Pixels => pixels ??= new Color[width * height];

    internal bool Holds(int x, int y) => x >= 0 && y >= 0 && x < width && y < height;
}

public class Texture2D : Texture
{
    public Texture2D(int width, int height, TextureFormat textureFormat = TextureFormat.RGBA32, bool mipChain = true) => (this.width, this.height) = (width, height);

    public Color GetPixel(int x, int y) => Pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];

    // The stand-in keeps one copy of the pixels, so there is nothing to upload.
    public void Apply() { }

    // Reads the rectangle of RenderTexture.active into this texture at (destX, destY); the screen is not modelled.
    public void ReadPixels(Rect source, int destX, int destY)
    {
        var rt = RenderTexture.active;
        if (rt == null) return;
        for (int y = 0; y < (int)source.height; y++)
            for (int x = 0; x < (int)source.width; x++)
            {
                int fx = (int)source.x + x, fy = (int)source.y + y;
                if (rt.Holds(fx, fy) && Holds(destX + x, destY + y)) Pixels[(destY + y) * width + destX + x] = rt.Pixels[fy * rt.width + fx];
            }
    }
}

public class RenderTexture : Texture
{
    public static RenderTexture active;

    public RenderTexture(int width, int height, int depth) => (this.width, this.height) = (width, height);

    // Frees the pixels; the next use makes them again, cleared.
    public void Release() => pixels = null;
}

public static class Graphics
{
    public static void CopyTexture(Texture src, Texture dst) => Array.Copy(src.Pixels, dst.Pixels, src.Pixels.Length);
}

[Serializable]
public struct Rect
{
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) => (this.x, this.y, this.width, this.height) = (x, y, width, height);
}
