// Stand-in for Unity's Unity.Collections.FixedList64Bytes<T> (engine stand-in written for this project, not Unity's code).
using System;
using System.Runtime.CompilerServices;

namespace Unity.Collections
{
    // A list stored inside the struct itself (64 bytes: a 2-byte length and 62 bytes of elements),
    // so copying the struct copies the list. Capacity = 62 / sizeof(T); adding past it throws.
    public unsafe struct FixedList64Bytes<T> where T : unmanaged
    {
        ushort length;
        fixed byte buffer[62];

        public int Length => length;
        public int Capacity => 62 / sizeof(T);

        public T this[int index]
        {
            get
            {
                if ((uint)index >= length) throw new IndexOutOfRangeException($"Index {index} is out of range of '{length}' Length.");
                fixed (byte* p = buffer) return Unsafe.ReadUnaligned<T>(p + index * sizeof(T));
            }
        }

        public void Add(in T item)
        {
            if (length >= Capacity) throw new IndexOutOfRangeException($"Index {length} is out of range of '{Capacity}' Capacity.");
            fixed (byte* p = buffer) Unsafe.WriteUnaligned(p + length++ * sizeof(T), item);
        }

        public void Clear() => length = 0;
    }
}
