// Stand-in for Unity.Mathematics.bool2 (engine stand-in written for this project, not Unity's code).
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct bool2 : IEquatable<bool2>
    {
        public bool x;
        public bool y;

        public bool2(bool x, bool y) { this.x = x; this.y = y; }
        public bool2(bool v) { x = v; y = v; }

        public static implicit operator bool2(bool v) => new bool2(v);
        public static bool2 operator !(bool2 a) => new bool2(!a.x, !a.y);
        public static bool2 operator &(bool2 a, bool2 b) => new bool2(a.x & b.x, a.y & b.y);
        public static bool2 operator |(bool2 a, bool2 b) => new bool2(a.x | b.x, a.y | b.y);
        public static bool2 operator ^(bool2 a, bool2 b) => new bool2(a.x ^ b.x, a.y ^ b.y);
        public static bool2 operator ==(bool2 a, bool2 b) => new bool2(a.x == b.x, a.y == b.y);
        public static bool2 operator !=(bool2 a, bool2 b) => new bool2(a.x != b.x, a.y != b.y);

        public bool this[int index] => index switch { 0 => x, 1 => y, _ => throw new IndexOutOfRangeException() };

        public bool Equals(bool2 other) => x == other.x && y == other.y;
        public override bool Equals(object o) => o is bool2 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"bool2({x}, {y})";
    }
}
