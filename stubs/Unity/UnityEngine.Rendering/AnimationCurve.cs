// Stand-in for Unity's AnimationCurve, Keyframe, Gradient, GradientColorKey and GradientAlphaKey: values blended linearly between their keys (engine stand-in written for this project, not Unity's code).
using System;
using System.Linq;

namespace UnityEngine;

[Serializable]
public struct Keyframe
{
    public float time, value;
    public Keyframe(float time, float value) { this.time = time; this.value = value; }
}

[Serializable]
public class AnimationCurve
{
    Keyframe[] m_Keys = { };

    public AnimationCurve() { }
    public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

    // Copies, sorted by time.
    public Keyframe[] keys { get => (Keyframe[])m_Keys.Clone(); set => m_Keys = value.OrderBy(k => k.time).ToArray(); }
    public int length => m_Keys.Length;

    /// <summary>
    /// Blends linearly between neighbouring keys, unlike Unity, which follows each key's tangents;
    /// a Keyframe built from time and value alone has flat tangents there, so Unity eases in and
    /// out between two such keys, where this stub draws a straight line.
    /// </summary>
    public float Evaluate(float time) => Lerp(m_Keys.Select(k => (k.time, k.value)).ToArray(), time, 0f, Lerp);

    public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        => new(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

    public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        => new(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));

    internal static float Lerp(float a, float b, float f) => a + (b - a) * f;

    // Linear between neighbouring keys (sorted by time), held at the first and last key outside them; none without keys.
    internal static T Lerp<T>((float time, T value)[] k, float t, T none, Func<T, T, float, T> lerp)
    {
        int n = k.Length, i = 1;
        if (n == 0) return none;
        if (t <= k[0].time) return k[0].value;
        if (t >= k[n - 1].time) return k[n - 1].value;
        while (k[i].time < t) i++;
        return lerp(k[i - 1].value, k[i].value, (t - k[i - 1].time) / (k[i].time - k[i - 1].time));
    }
}

[Serializable]
public struct GradientColorKey
{
    public Color color;
    public float time;
    public GradientColorKey(Color col, float time) { color = col; this.time = time; }
}

[Serializable]
public struct GradientAlphaKey
{
    public float alpha, time;
    public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
}

// A new gradient is opaque white.
[Serializable]
public class Gradient
{
    GradientColorKey[] m_ColorKeys = { };
    GradientAlphaKey[] m_AlphaKeys = { };

    public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
    {
        m_ColorKeys = colorKeys.OrderBy(k => k.time).ToArray();
        m_AlphaKeys = alphaKeys.OrderBy(k => k.time).ToArray();
    }

    public Color Evaluate(float time)
    {
        Color c = AnimationCurve.Lerp(m_ColorKeys.Select(k => (k.time, k.color)).ToArray(), time, Color.white, Color.LerpUnclamped);
        c.a = AnimationCurve.Lerp(m_AlphaKeys.Select(k => (k.time, k.alpha)).ToArray(), time, 1f, AnimationCurve.Lerp);
        return c;
    }
}
