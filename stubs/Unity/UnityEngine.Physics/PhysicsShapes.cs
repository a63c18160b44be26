// Stand-in for the shape maths behind Unity's physics: oriented boxes, separating-axis overlap and sweep, ray slabs (engine stand-in written for this project, not Unity's code).
using System;

namespace UnityEngine;

// Double-precision vector (the inputs are float; doubles keep the stand-in's own error small).
internal struct V3
{
    public double x, y, z;
    public V3(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
    public double this[int i] => i == 0 ? x : i == 1 ? y : z;
    public static implicit operator V3(Vector3 v) => new(v.x, v.y, v.z);
    public Vector3 ToVector3() => new((float)x, (float)y, (float)z);
    public static V3 operator +(V3 a, V3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static V3 operator -(V3 a, V3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static V3 operator -(V3 a) => new(-a.x, -a.y, -a.z);
    public static V3 operator *(V3 a, double d) => new(a.x * d, a.y * d, a.z * d);
    public static double Dot(V3 a, V3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static V3 Cross(V3 a, V3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public double Length => Math.Sqrt(Dot(this, this));
    public V3 Normalized => Length > 1e-300 ? this * (1 / Length) : default;
}

// A box in world space: centre c, unit axes u0, u1, u2 and the half extent along each in e.
internal struct Obb
{
    public V3 c, u0, u1, u2, e;

    // Penetration up to this depth counts as touching, not overlapping (absorbs float noise in the inputs).
    public const double Touch = 1e-5;

    public Obb(Vector3 centre, Quaternion rotation, Vector3 half)
    {
        c = centre;
        u0 = ((V3)(rotation * Vector3.right)).Normalized;
        u1 = ((V3)(rotation * Vector3.up)).Normalized;
        u2 = ((V3)(rotation * Vector3.forward)).Normalized;
        e = new V3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
    }

    V3 Axis(int i) => i == 0 ? u0 : i == 1 ? u1 : u2;

    // Half length of the box's projection on a unit axis.
    double Radius(V3 l) => e.x * Math.Abs(V3.Dot(u0, l)) + e.y * Math.Abs(V3.Dot(u1, l)) + e.z * Math.Abs(V3.Dot(u2, l));

    V3 Local(V3 d) => new(V3.Dot(d, u0), V3.Dot(d, u1), V3.Dot(d, u2));

    public V3 ClosestPoint(V3 p)
    {
        V3 l = Local(p - c);
        return c + u0 * Math.Clamp(l.x, -e.x, e.x) + u1 * Math.Clamp(l.y, -e.y, e.y) + u2 * Math.Clamp(l.z, -e.z, e.z);
    }

    public Obb Grown(double r) { var g = this; g.e += new V3(r, r, r); return g; }

    public bool Inside(V3 p)
    {
        V3 l = Local(p - c);
        return Math.Abs(l.x) < e.x && Math.Abs(l.y) < e.y && Math.Abs(l.z) < e.z;
    }

    // The separating axes of two boxes: face normals of each, then edge crosses (degenerate ones skipped).
    static int Axes(in Obb a, in Obb b, Span<V3> axes)
    {
        int n = 0;
        for (int i = 0; i < 6; i++) axes[n++] = i < 3 ? a.Axis(i) : b.Axis(i - 3);
        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 3; j++)
            {
                V3 x = V3.Cross(a.Axis(i), b.Axis(j));
                if (x.Length > 1e-9) axes[n++] = x.Normalized;
            }
        return n;
    }

    // Both radii on the axis, less the touching depth.
    static double Reach(in Obb a, in Obb b, V3 l) => a.Radius(l) + b.Radius(l) - Touch;

    // True when the boxes overlap by more than touching (they already overlap at the start of a sweep without motion).
    public static bool Overlap(in Obb a, in Obb b) => Sweep(a, default, b, out _) < 0;

    // Moves box a by t * motion and finds the first t in [0, 1] at which it overlaps b, with the normal from b toward
    // a. Returns -1 when they already overlap at t = 0 (then there is no hit), NaN when they never meet.
    public static double Sweep(in Obb a, V3 motion, in Obb b, out V3 normal)
    {
        normal = default;
        Span<V3> axes = stackalloc V3[15];
        int n = Axes(a, b, axes);
        double tIn = double.NegativeInfinity, tOut = double.PositiveInfinity;
        for (int i = 0; i < n; i++)
        {
            V3 l = axes[i];
            double s = V3.Dot(b.c - a.c, l), r = Reach(a, b, l), v = V3.Dot(motion, l);
            if (Math.Abs(v) < 1e-12)
            {
                if (Math.Abs(s) >= r) return double.NaN;
                continue;
            }
            double t1 = (s - r) / v, t2 = (s + r) / v;
            if (t1 > t2) (t1, t2) = (t2, t1);
            if (t1 > tIn) { tIn = t1; normal = v > 0 ? -l : l; }
            if (t2 < tOut) tOut = t2;
            if (tIn > tOut) return double.NaN;
        }
        if (tIn < 0 && tOut > 0) return -1;
        return tIn < 0 || tIn > 1 ? double.NaN : tIn;
    }

    // The least distance box a must move along the unit direction dir to stop overlapping b.
    public static double SeparationAlong(in Obb a, V3 dir, in Obb b)
    {
        Span<V3> axes = stackalloc V3[15];
        int n = Axes(a, b, axes);
        double best = double.PositiveInfinity;
        for (int i = 0; i < n; i++)
        {
            V3 l = axes[i];
            double k = V3.Dot(dir, l), s = V3.Dot(b.c - a.c, l), r = Reach(a, b, l);
            if (Math.Abs(k) >= 1e-9) best = Math.Min(best, Math.Max(0, k > 0 ? (s + r) / k : (s - r) / k));
        }
        return best;
    }

    // Ray against the box (slabs in the box's frame). A ray that starts inside does not hit. A ray that only grazes an
    // edge or corner (aimed at a mesh vertex on the box, say) is tried again against the box grown by the float noise
    // of its inputs, so it counts as a hit.
    public bool Raycast(V3 origin, V3 dir, double maxDistance, out double distance, out V3 normal)
    {
        if (Slab(origin, dir, maxDistance, out distance, out normal)) return true;
        Obb g = Grown(1e-6 * (c.Length + origin.Length + e.x + e.y + e.z));
        return !g.Inside(origin) && g.Slab(origin, dir, maxDistance, out distance, out normal);
    }

    bool Slab(V3 origin, V3 dir, double maxDistance, out double distance, out V3 normal)
    {
        distance = 0; normal = default;
        V3 o = Local(origin - c), d = Local(dir);
        double tIn = double.NegativeInfinity, tOut = double.PositiveInfinity, sign = 0;
        int axis = -1;
        for (int i = 0; i < 3; i++)
        {
            if (Math.Abs(d[i]) < 1e-12)
            {
                if (o[i] < -e[i] || o[i] > e[i]) return false;
                continue;
            }
            double t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i], s = -1;
            if (t1 > t2) { (t1, t2) = (t2, t1); s = 1; }
            if (t1 > tIn) { tIn = t1; axis = i; sign = s; }
            if (t2 < tOut) tOut = t2;
            if (tIn > tOut) return false;
        }
        if (axis < 0 || tIn < 0 || tIn > maxDistance) return false;
        distance = tIn;
        normal = Axis(axis) * sign;
        return true;
    }
}
