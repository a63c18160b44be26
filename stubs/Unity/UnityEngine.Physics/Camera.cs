// Stand-in for Unity's Camera (perspective projection from fieldOfView and the screen size; Render clears the target), Screen, Resolution, RefreshRate and QualitySettings (fixed display modes and quality names, each quality level with VSync on) (engine stand-in written for this project, not Unity's code).
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine;

public class Camera : Behaviour
{
    public float fieldOfView = 60f;
    public Color backgroundColor = new(0.19f, 0.3f, 0.47f, 0f);
    public RenderTexture targetTexture;

    public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
    public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
    float Aspect => (float)pixelWidth / pixelHeight;
    float Tan => MathF.Tan(fieldOfView * 0.5f * MathF.PI / 180f);

    // The first enabled camera on an active object tagged "MainCamera".
    public static Camera main => Engine.ActiveComponents<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

    // x, y in pixels from the bottom-left corner; z is the distance in front of the camera along its forward.
    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
        return new Vector3((v.x / (v.z * Tan * Aspect) + 1f) * 0.5f * pixelWidth, (v.y / (v.z * Tan) + 1f) * 0.5f * pixelHeight, v.z);
    }

    // The ray from the camera through a screen pixel, starting on the near plane at 0.3 (z of the point is ignored).
    public Ray ScreenPointToRay(Vector3 position)
    {
        var local = new Vector3((position.x / pixelWidth * 2f - 1f) * Tan * Aspect, (position.y / pixelHeight * 2f - 1f) * Tan, 1f);
        return new Ray(transform.position + transform.rotation * (local * 0.3f), transform.rotation * local);
    }

    // No scene is drawn: rendering into a target texture fills it with the background colour.
    public void Render()
    {
        if (targetTexture != null) Array.Fill(targetTexture.Pixels, backgroundColor);
    }
}

public struct RefreshRate
{
    public uint numerator, denominator;
    public double value => (double)numerator / denominator;
    public override string ToString() => value.ToString(CultureInfo.InvariantCulture);
}

// Every display mode runs at 60 Hz.
public struct Resolution
{
    public int width, height;
    public RefreshRate refreshRateRatio => new() { numerator = 60, denominator = 1 };
}

public static class Screen
{
    public static int width { get; private set; } = 1920;
    public static int height { get; private set; } = 1080;
    public static bool fullScreen = true;

    static Resolution Mode(int width, int height) => new() { width = width, height = height };
    public static Resolution currentResolution => Mode(width, height);
    public static Resolution[] resolutions => new[] { Mode(1280, 720), Mode(1600, 900), Mode(1920, 1080), Mode(2560, 1440) };

    public static void SetResolution(int width, int height, bool fullscreen) => (Screen.width, Screen.height, fullScreen) = (width, height, fullscreen);

    // Restores the start values of the display and the quality settings (the engine's reset calls it).
    internal static void ResetDisplay()
    {
        SetResolution(1920, 1080, true);
        QualitySettings.SetQualityLevel(2);
        QualitySettings.vSyncCount = 1;
    }
}

public static class QualitySettings
{
    static int level = 2;
    public static int vSyncCount = 1;
    public static string[] names => new[] { "Low", "Medium", "High", "Ultra" };
    public static int GetQualityLevel() => level;
    // Each level carries its own settings; here every level syncs to every vertical blank, applied with the level.
    public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = index; vSyncCount = 1; }
}
