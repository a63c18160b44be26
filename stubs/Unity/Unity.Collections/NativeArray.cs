// Stand-in for Unity's Unity.Collections.NativeArray<T> (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Jobs;

namespace Unity.Collections
{
    // Fixed-length array backed by a managed array; copies of the struct share the elements.
    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        internal T[] m_Items;

        public NativeArray(int length, Allocator allocator) => m_Items = new T[length];
        public NativeArray(T[] array, Allocator allocator) => m_Items = (T[])array.Clone();

        public bool IsCreated => m_Items != null;
        public int Length => m_Items?.Length ?? 0;
        public T this[int index] { get => m_Items[index]; set => m_Items[index] = value; }

        public void Dispose() => m_Items = null;
        public JobHandle Dispose(JobHandle inputDeps) { Dispose(); return default; }

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)m_Items).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
