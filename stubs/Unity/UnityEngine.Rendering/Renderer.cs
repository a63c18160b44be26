// Stand-in for Unity's Material, Renderer, MeshRenderer, MeshFilter and Mesh: material slots and mesh data, nothing is drawn (engine stand-in written for this project, not Unity's code).
using System;
using System.Linq;

namespace UnityEngine;

public class Material : Object
{
    public Color color = Color.white;
    public Texture mainTexture;
}

public class Renderer : Component
{
    Material[] m_Materials = { };

    // Copies.
    public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])value.Clone(); }

    public Material sharedMaterial
    {
        get => m_Materials.FirstOrDefault();
        set
        {
            if (m_Materials.Length == 0) m_Materials = new Material[1];
            m_Materials[0] = value;
        }
    }
}

public class MeshRenderer : Renderer { }

public class MeshFilter : Component
{
    Mesh m_Mesh;
    [NonSerialized] bool owned;

    public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; owned = false; } }

    // The first read copies the shared mesh (or makes an empty one), so that edits stay on this filter.
    public Mesh mesh
    {
        get
        {
            if (!owned || m_Mesh == null)
            {
                m_Mesh = m_Mesh == null ? new Mesh() : new Mesh { name = m_Mesh.name + " Instance", vertices = m_Mesh.vertices, triangles = m_Mesh.triangles, bounds = m_Mesh.bounds };
                owned = true;
            }
            return m_Mesh;
        }
        set => sharedMesh = value;
    }
}

public sealed class Mesh : Object
{
    Vector3[] m_Vertices = { };
    int[] m_Triangles = { };

    public Bounds bounds { get; set; }
    public int[] triangles { get => (int[])m_Triangles.Clone(); set => m_Triangles = (int[])value.Clone(); }

    // Setting the vertices recalculates the bounds.
    public Vector3[] vertices
    {
        get => (Vector3[])m_Vertices.Clone();
        set
        {
            m_Vertices = (Vector3[])value.Clone();
            Vector3 min = value.Length > 0 ? value[0] : Vector3.zero, max = min;
            foreach (var v in value) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds();
            b.SetMinMax(min, max);
            bounds = b;
        }
    }
}
