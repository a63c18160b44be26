// Stand-in for Unity's Renderer, MeshRenderer, MeshFilter and Mesh: material slots and mesh data, nothing is drawn (engine stand-in written for this project, not Unity's code).
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] m_Materials = new Material[0];
        // Slots whose material this renderer owns (made by the material/materials getters).
        [NonSerialized] bool[] instanced = new bool[0];

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                instanced = new bool[m_Materials.Length];
            }
        }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0) sharedMaterials = new[] { value };
                else { m_Materials[0] = value; instanced[0] = false; }
            }
        }

        // Getting the materials gives this renderer its own copies on first use, as Unity does.
        public Material material
        {
            get => m_Materials.Length > 0 ? Own(0) : null;
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Own(i);
                return (Material[])m_Materials.Clone();
            }
            set => sharedMaterials = value;
        }

        Material Own(int i)
        {
            if (instanced.Length != m_Materials.Length) Array.Resize(ref instanced, m_Materials.Length);
            if (!instanced[i] && m_Materials[i] != null)
            {
                m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                instanced[i] = true;
            }
            return m_Materials[i];
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        [NonSerialized] bool owned;

        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; owned = false; } }

        // The first read copies the shared mesh (or makes an empty one) so that edits stay on this filter.
        public Mesh mesh
        {
            get
            {
                if (!owned || m_Mesh == null)
                {
                    m_Mesh = m_Mesh == null ? new Mesh() : m_Mesh.Copy();
                    owned = true;
                }
                return m_Mesh;
            }
            set => sharedMesh = value;
        }
    }

    public sealed class Mesh : Object
    {
        [NonSerialized] Vector3[] m_Vertices = new Vector3[0];
        [NonSerialized] int[] m_Triangles = new int[0];

        public Bounds bounds { get; set; }

        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set
            {
                m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public int vertexCount => m_Vertices.Length;

        public int[] triangles
        {
            get => (int[])m_Triangles.Clone();
            set
            {
                value ??= new int[0];
                if (value.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
                foreach (int i in value)
                    if (i < 0 || i >= m_Vertices.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
                m_Triangles = (int[])value.Clone();
                RecalculateBounds();
            }
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (var v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds();
            b.SetMinMax(min, max);
            bounds = b;
        }

        internal Mesh Copy() => new Mesh
        {
            name = name + " Instance",
            m_Vertices = (Vector3[])m_Vertices.Clone(),
            m_Triangles = (int[])m_Triangles.Clone(),
            bounds = bounds
        };
    }
}
