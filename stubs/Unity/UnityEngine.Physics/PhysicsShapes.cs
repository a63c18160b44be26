// Stand-in for the shape maths behind Unity's physics: oriented boxes, separating-axis overlap and sweep, ray slabs (engine stand-in written for this project, not Unity's code).
using System;

namespace UnityEngine
{
    // Double-precision vector for the tests (the inputs are float; doubles keep the tests' own error small).
    internal struct V3
    {
        public double x, y, z;
        public V3(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public static implicit operator V3(Vector3 v) => new V3(v.x, v.y, v.z);
        public Vector3 ToVector3() => new Vector3((float)x, (float)y, (float)z);
        public static V3 operator +(V3 a, V3 b) => new V3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static V3 operator -(V3 a, V3 b) => new V3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static V3 operator -(V3 a) => new V3(-a.x, -a.y, -a.z);
        public static V3 operator *(V3 a, double d) => new V3(a.x * d, a.y * d, a.z * d);
        public static double Dot(V3 a, V3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static V3 Cross(V3 a, V3 b) => new V3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public double Length => Math.Sqrt(x * x + y * y + z * z);
        public V3 Normalized { get { double l = Length; return l > 1e-300 ? this * (1 / l) : default; } }
    }

    // A box in world space: centre, three unit axes and the half extent along each.
    internal struct Obb
    {
        public V3 c, u0, u1, u2;
        public double e0, e1, e2;

        // Penetration up to this depth counts as touching, not overlapping (absorbs float noise in the inputs).
        public const double Touch = 1e-5;

        public Obb(Vector3 centre, Quaternion rotation, Vector3 half)
        {
            c = centre;
            u0 = ((V3)(rotation * Vector3.right)).Normalized;
            u1 = ((V3)(rotation * Vector3.up)).Normalized;
            u2 = ((V3)(rotation * Vector3.forward)).Normalized;
            e0 = Math.Abs(half.x); e1 = Math.Abs(half.y); e2 = Math.Abs(half.z);
        }

        public V3 Axis(int i) => i == 0 ? u0 : i == 1 ? u1 : u2;
        public double Half(int i) => i == 0 ? e0 : i == 1 ? e1 : e2;

        // Half length of the box's projection on a unit axis.
        public double Radius(V3 l) => e0 * Math.Abs(V3.Dot(u0, l)) + e1 * Math.Abs(V3.Dot(u1, l)) + e2 * Math.Abs(V3.Dot(u2, l));

        public V3 ToLocal(V3 p) { V3 d = p - c; return new V3(V3.Dot(d, u0), V3.Dot(d, u1), V3.Dot(d, u2)); }
        public V3 ToWorldDir(V3 d) => u0 * d.x + u1 * d.y + u2 * d.z;

        public V3 ClosestPoint(V3 p)
        {
            V3 l = ToLocal(p);
            return c + u0 * Math.Clamp(l.x, -e0, e0) + u1 * Math.Clamp(l.y, -e1, e1) + u2 * Math.Clamp(l.z, -e2, e2);
        }

        public Obb Grown(double r) { var g = this; g.e0 += r; g.e1 += r; g.e2 += r; return g; }

        // The 15 separating axes of two boxes (face normals of each, then edge crosses); degenerate crosses are skipped.
        static int Axes(in Obb a, in Obb b, Span<V3> axes)
        {
            int n = 0;
            for (int i = 0; i < 3; i++) axes[n++] = a.Axis(i);
            for (int i = 0; i < 3; i++) axes[n++] = b.Axis(i);
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    V3 x = V3.Cross(a.Axis(i), b.Axis(j));
                    if (x.Length > 1e-9) axes[n++] = x.Normalized;
                }
            return n;
        }

        // True when the boxes overlap by more than touching on every separating axis.
        public static bool Overlap(in Obb a, in Obb b)
        {
            Span<V3> axes = stackalloc V3[15];
            int n = Axes(a, b, axes);
            V3 d = b.c - a.c;
            for (int i = 0; i < n; i++)
                if (Math.Abs(V3.Dot(d, axes[i])) >= a.Radius(axes[i]) + b.Radius(axes[i]) - Touch) return false;
            return true;
        }

        // Moves box a by t * motion (t in [0, 1]); finds the first t at which it overlaps b. startOverlap is set
        // when they already overlap at t = 0 (then there is no hit). normal points from b toward a.
        public static bool Sweep(in Obb a, V3 motion, in Obb b, out double t, out V3 normal, out bool startOverlap)
        {
            t = 0; normal = default; startOverlap = false;
            Span<V3> axes = stackalloc V3[15];
            int n = Axes(a, b, axes);
            V3 d = b.c - a.c;
            double tIn = double.NegativeInfinity, tOut = double.PositiveInfinity;
            V3 nIn = default;
            for (int i = 0; i < n; i++)
            {
                V3 l = axes[i];
                double s = V3.Dot(d, l), r = a.Radius(l) + b.Radius(l) - Touch, v = V3.Dot(motion, l);
                if (Math.Abs(v) < 1e-12)
                {
                    if (Math.Abs(s) >= r) return false;
                    continue;
                }
                double t1 = (s - r) / v, t2 = (s + r) / v;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tIn) { tIn = t1; nIn = v > 0 ? -l : l; }
                if (t2 < tOut) tOut = t2;
                if (tIn > tOut) return false;
            }
            if (tIn < 0 && tOut > 0) { startOverlap = true; return false; }
            if (tIn < 0 || tIn > 1) return false;
            t = tIn;
            normal = nIn;
            return true;
        }

        // The least distance box a must move along the unit direction dir to stop overlapping b.
        public static double SeparationAlong(in Obb a, V3 dir, in Obb b)
        {
            Span<V3> axes = stackalloc V3[15];
            int n = Axes(a, b, axes);
            V3 d = b.c - a.c;
            double best = double.PositiveInfinity;
            for (int i = 0; i < n; i++)
            {
                V3 l = axes[i];
                double k = V3.Dot(dir, l);
                if (Math.Abs(k) < 1e-9) continue;
                double s = V3.Dot(d, l), r = a.Radius(l) + b.Radius(l) - Touch;
                double need = k > 0 ? (s + r) / k : (s - r) / k;
                best = Math.Min(best, Math.Max(0, need));
            }
            return best;
        }

        // Ray against the box (slabs in the box's frame). A ray that starts inside does not hit. A ray that only
        // grazes an edge or corner (aimed at a mesh vertex on the box, say) is tried again against the box grown by
        // the float noise of its inputs, so it counts as a hit.
        public bool Raycast(V3 origin, V3 dir, double maxDistance, out double distance, out V3 normal)
        {
            if (Slab(origin, dir, maxDistance, out distance, out normal)) return true;
            double noise = 1e-6 * (c.Length + origin.Length + e0 + e1 + e2);
            return !Grown(noise).Inside(origin) && Grown(noise).Slab(origin, dir, maxDistance, out distance, out normal);
        }

        public bool Inside(V3 p)
        {
            V3 l = ToLocal(p);
            return Math.Abs(l.x) < e0 && Math.Abs(l.y) < e1 && Math.Abs(l.z) < e2;
        }

        bool Slab(V3 origin, V3 dir, double maxDistance, out double distance, out V3 normal)
        {
            distance = 0; normal = default;
            V3 o = ToLocal(origin);
            V3 dl = new V3(V3.Dot(dir, u0), V3.Dot(dir, u1), V3.Dot(dir, u2));
            double tIn = double.NegativeInfinity, tOut = double.PositiveInfinity;
            int axis = -1; double sign = 0;
            for (int i = 0; i < 3; i++)
            {
                double oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? dl.x : i == 1 ? dl.y : dl.z, e = Half(i);
                if (Math.Abs(di) < 1e-12)
                {
                    if (oi < -e || oi > e) return false;
                    continue;
                }
                double t1 = (-e - oi) / di, t2 = (e - oi) / di;
                double s = -1;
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
}
