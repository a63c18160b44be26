// Stand-in for Unity's Unity.Collections.NativeParallelMultiHashMap<TKey, TValue> (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;

namespace Unity.Collections
{
    // Walk position in the values of one key (see TryGetFirstValue / TryGetNextValue).
    public struct NativeParallelMultiHashMapIterator<TKey> where TKey : struct
    {
        internal TKey key;
        internal int next;
    }

    // Key to many values, backed by a dictionary of lists. Values of a key come back in the order
    // they were added. Copies of the struct share one map.
    public struct NativeParallelMultiHashMap<TKey, TValue> : IDisposable
        where TKey : struct, IEquatable<TKey>
        where TValue : struct
    {
        Dictionary<TKey, List<TValue>> m_Map;

        public NativeParallelMultiHashMap(int capacity, Allocator allocator) => m_Map = new Dictionary<TKey, List<TValue>>();

        public bool IsCreated => m_Map != null;
        public void Dispose() => m_Map = null;

        public void Add(TKey key, TValue item)
        {
            if (!m_Map.TryGetValue(key, out var list)) m_Map[key] = list = new List<TValue>();
            list.Add(item);
        }

        public bool TryGetFirstValue(TKey key, out TValue item, out NativeParallelMultiHashMapIterator<TKey> it)
        {
            it = new NativeParallelMultiHashMapIterator<TKey> { key = key };
            return TryGetNextValue(out item, ref it);
        }

        public bool TryGetNextValue(out TValue item, ref NativeParallelMultiHashMapIterator<TKey> it)
        {
            bool found = m_Map.TryGetValue(it.key, out var list) && it.next < list.Count;
            item = found ? list[it.next++] : default;
            return found;
        }
    }
}
