// Stand-in for Unity's Animator (stored layer weights and float parameters, no animation is played) and Gizmos (editor-only drawing, the calls do nothing) (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Animator : Behaviour
{
    [NonSerialized] readonly Dictionary<int, float> weights = new();
    [NonSerialized] readonly Dictionary<string, float> floats = new();

    // The base layer always weighs 1; other layers start at 0.
    public float GetLayerWeight(int layerIndex) => layerIndex == 0 ? 1f : weights.GetValueOrDefault(layerIndex);
    public void SetLayerWeight(int layerIndex, float weight) { if (layerIndex > 0) weights[layerIndex] = weight; }
    public float GetFloat(string name) => floats.GetValueOrDefault(name);
    public void SetFloat(string name, float value) => floats[name] = value;
}

public static class Gizmos
{
    public static Color color = Color.white;
    public static Matrix4x4 matrix = Matrix4x4.identity;
    public static void DrawRay(Vector3 from, Vector3 direction) { }
    public static void DrawWireCube(Vector3 center, Vector3 size) { }
    public static void DrawWireSphere(Vector3 center, float radius) { }
    public static void DrawSphere(Vector3 center, float radius) { }
}
