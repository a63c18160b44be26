// Stand-in for Unity's Unity.Collections.FixedList64Bytes<T> (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Unity.Collections
{
    // A list stored inside the struct itself (64 bytes: a 2-byte length and 62 bytes of elements),
    // so copying the struct copies the list. Capacity = 62 / sizeof(T).
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct FixedList64Bytes<T> : IEnumerable<T> where T : unmanaged
    {
        private const int BufferBytes = 62;

        private ushort length;
        private fixed byte buffer[BufferBytes];

        public int Capacity => BufferBytes / sizeof(T);
        public bool IsEmpty => length == 0;

        public int Length
        {
            get => length;
            set
            {
                if (value < 0 || value > Capacity)
                    throw new IndexOutOfRangeException($"Length {value} is out of range in FixedList64Bytes of '{Capacity}' Capacity.");
                if (value > length)
                    fixed (byte* p = buffer) new Span<byte>(p + length * sizeof(T), (value - length) * sizeof(T)).Clear();
                length = (ushort)value;
            }
        }

        public T this[int index]
        {
            get
            {
                CheckIndex(index);
                fixed (byte* p = buffer) return Unsafe.ReadUnaligned<T>(p + index * sizeof(T));
            }
            set
            {
                CheckIndex(index);
                fixed (byte* p = buffer) Unsafe.WriteUnaligned(p + index * sizeof(T), value);
            }
        }

        private void CheckIndex(int index)
        {
            if ((uint)index >= length)
                throw new IndexOutOfRangeException($"Index {index} is out of range in FixedList64Bytes of '{length}' Length.");
        }

        public void Add(in T item)
        {
            if (length >= Capacity)
                throw new IndexOutOfRangeException($"Index {length} is out of range in FixedList64Bytes of '{Capacity}' Capacity.");
            fixed (byte* p = buffer) Unsafe.WriteUnaligned(p + length * sizeof(T), item);
            length++;
        }

        public void AddNoResize(in T item) => Add(item);

        public void Clear() => length = 0;

        public void RemoveAt(int index)
        {
            CheckIndex(index);
            for (int i = index; i < length - 1; i++) this[i] = this[i + 1];
            length--;
        }

        public void RemoveAtSwapBack(int index)
        {
            CheckIndex(index);
            this[index] = this[length - 1];
            length--;
        }

        public int IndexOf(T item)
        {
            var cmp = EqualityComparer<T>.Default;
            for (int i = 0; i < length; i++) if (cmp.Equals(this[i], item)) return i;
            return -1;
        }

        public bool Contains(T item) => IndexOf(item) >= 0;

        public T[] ToArray()
        {
            var result = new T[length];
            for (int i = 0; i < length; i++) result[i] = this[i];
            return result;
        }

        // Enumerates a snapshot, so the list may be changed while iterating.
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)ToArray()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
