// Stand-in for Unity's UnityEngine.Bounds and UnityEngine.Ray (engine stand-in written for this project, not Unity's code).
namespace UnityEngine
{
    // Axis-aligned box given by its centre and half size.
    public struct Bounds
    {
        public Vector3 center, extents;

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            extents = (max - min) * 0.5f;
            center = min + extents;
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }
}
