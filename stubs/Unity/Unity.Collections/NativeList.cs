// Stand-in for Unity's Unity.Collections.NativeList<T> (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;

namespace Unity.Collections
{
    // Growable list backed by a List<T>; copies of the struct share one list.
    public struct NativeList<T> : IDisposable where T : struct
    {
        List<T> m_List;

        public NativeList(Allocator allocator) => m_List = new List<T>();

        public bool IsCreated => m_List != null;
        public int Length => m_List.Count;
        public T this[int index] { get => m_List[index]; set => m_List[index] = value; }

        public void Add(in T value) => m_List.Add(value);
        public void AddRange(NativeArray<T> array) => m_List.AddRange(array.m_Items);
        public void Clear() => m_List.Clear();
        public void Dispose() => m_List = null;
        public List<T>.Enumerator GetEnumerator() => m_List.GetEnumerator();

        // The game only hands a writer to a job that never adds through it.
        public ParallelWriter AsParallelWriter() => default;
        public struct ParallelWriter { }
    }
}
