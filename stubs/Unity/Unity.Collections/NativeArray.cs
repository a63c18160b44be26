// Stand-in for Unity's Unity.Collections.NativeArray<T> (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Jobs;

namespace Unity.Collections
{
    // Fixed-length array backed by a managed array. Copies of the struct share the elements and the
    // disposal state; default(NativeArray<T>) is not created.
    public struct NativeArray<T> : IDisposable, IEnumerable<T>, IEquatable<NativeArray<T>> where T : struct
    {
        internal T[] m_Items;
        internal int m_Length;
        internal NativeSafety m_Safety;
        internal Allocator m_Allocator;

        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length), "Length must be >= 0");
            NativeSafety.CheckAllocator(allocator);
            m_Items = new T[length];
            m_Length = length;
            m_Safety = new NativeSafety();
            m_Allocator = allocator;
        }

        public NativeArray(T[] array, Allocator allocator) : this(array?.Length ?? throw new ArgumentNullException(nameof(array)), allocator)
        {
            Array.Copy(array, m_Items, array.Length);
        }

        public NativeArray(NativeArray<T> array, Allocator allocator) : this(array.Length, allocator)
        {
            array.CheckAlive();
            Array.Copy(array.m_Items, m_Items, array.m_Length);
        }

        // A view over elements someone else owns (NativeList.AsArray); it cannot be disposed itself.
        internal NativeArray(T[] items, int length, NativeSafety safety)
        {
            m_Items = items;
            m_Length = length;
            m_Safety = safety;
            m_Allocator = Allocator.None;
        }

        public bool IsCreated => m_Items != null;
        public int Length => m_Length;

        public T this[int index]
        {
            get
            {
                CheckIndex(index);
                return m_Items[index];
            }
            set
            {
                CheckIndex(index);
                m_Items[index] = value;
            }
        }

        internal void CheckAlive()
        {
            if (m_Items == null) throw new NullReferenceException("The NativeArray was not created");
            m_Safety.CheckAlive("NativeArray");
        }

        private void CheckIndex(int index)
        {
            CheckAlive();
            if ((uint)index >= (uint)m_Length)
                throw new IndexOutOfRangeException($"Index {index} is out of range of '{m_Length}' Length.");
        }

        public void Dispose()
        {
            if (m_Items == null || m_Allocator <= Allocator.None)
                throw new InvalidOperationException("The NativeArray can not be Disposed because it was not allocated with a valid allocator.");
            m_Safety.CheckAlive("NativeArray");
            m_Safety.Disposed = true;
            m_Items = null;
            m_Length = 0;
        }

        public JobHandle Dispose(JobHandle inputDeps)
        {
            inputDeps.Complete();
            Dispose();
            return default;
        }

        public T[] ToArray()
        {
            CheckAlive();
            var result = new T[m_Length];
            Array.Copy(m_Items, result, m_Length);
            return result;
        }

        public void CopyFrom(T[] array)
        {
            CheckAlive();
            if (array.Length != m_Length) throw new ArgumentException("source and destination length must be the same");
            Array.Copy(array, m_Items, m_Length);
        }

        public void CopyFrom(NativeArray<T> array)
        {
            array.CheckAlive();
            CopyFrom(array.ToArray());
        }

        public void CopyTo(T[] array)
        {
            CheckAlive();
            if (array.Length != m_Length) throw new ArgumentException("source and destination length must be the same");
            Array.Copy(m_Items, array, m_Length);
        }

        public void CopyTo(NativeArray<T> array) => array.CopyFrom(this);

        public Enumerator GetEnumerator() => new Enumerator(this);
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool Equals(NativeArray<T> other) => m_Items == other.m_Items && m_Length == other.m_Length;
        public override bool Equals(object obj) => obj is NativeArray<T> other && Equals(other);
        public override int GetHashCode() => m_Items == null ? 0 : m_Items.GetHashCode() ^ m_Length;
        public static bool operator ==(NativeArray<T> left, NativeArray<T> right) => left.Equals(right);
        public static bool operator !=(NativeArray<T> left, NativeArray<T> right) => !left.Equals(right);

        public struct Enumerator : IEnumerator<T>
        {
            private NativeArray<T> m_Array;
            private int m_Index;

            public Enumerator(NativeArray<T> array)
            {
                array.CheckAlive();
                m_Array = array;
                m_Index = -1;
            }

            public T Current => m_Array[m_Index];
            object IEnumerator.Current => Current;
            public bool MoveNext() => ++m_Index < m_Array.m_Length;
            public void Reset() => m_Index = -1;
            public void Dispose() { }
        }
    }
}
