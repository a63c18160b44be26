// Stand-in for Unity's Unity.Collections.NativeParallelMultiHashMap<TKey, TValue> (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Jobs;

namespace Unity.Collections
{
    // Walk position in the values of one key (see TryGetFirstValue / TryGetNextValue).
    public struct NativeParallelMultiHashMapIterator<TKey> where TKey : struct
    {
        internal TKey key;
        internal int NextEntryIndex;
        internal int EntryIndex;

        public int GetEntryIndex() => EntryIndex;
    }

    // Key to many values, backed by a dictionary of lists. Values of a key come back in the order
    // they were added. Copies of the struct share one map; default is not created.
    public struct NativeParallelMultiHashMap<TKey, TValue> : IDisposable
        where TKey : struct, IEquatable<TKey>
        where TValue : struct
    {
        internal sealed class Data
        {
            public readonly Dictionary<TKey, List<TValue>> Map = new Dictionary<TKey, List<TValue>>();
            public int Count;
            public int Capacity;
            public readonly NativeSafety Safety = new NativeSafety();
        }

        internal Data m_Data;

        public NativeParallelMultiHashMap(int capacity, Allocator allocator)
        {
            if (capacity < 0) throw new ArgumentOutOfRangeException(nameof(capacity), "Capacity must be >= 0");
            NativeSafety.CheckAllocator(allocator);
            m_Data = new Data { Capacity = capacity };
        }

        public bool IsCreated => m_Data != null;

        private Data Alive
        {
            get
            {
                if (m_Data == null) throw new NullReferenceException("The NativeParallelMultiHashMap was not created");
                m_Data.Safety.CheckAlive("NativeParallelMultiHashMap");
                return m_Data;
            }
        }

        public bool IsEmpty => Alive.Count == 0;
        public int Count() => Alive.Count;

        public int Capacity
        {
            get => Alive.Capacity;
            set
            {
                Data d = Alive;
                if (value < d.Count) throw new ArgumentOutOfRangeException(nameof(value), "Capacity must be >= Count");
                d.Capacity = value;
            }
        }

        public void Add(TKey key, TValue item)
        {
            Data d = Alive;
            lock (d)
            {
                AddLocked(d, key, item);
                if (d.Count > d.Capacity) d.Capacity = Math.Max(d.Count, d.Capacity * 2);
            }
        }

        private static void AddLocked(Data d, TKey key, TValue item)
        {
            if (!d.Map.TryGetValue(key, out List<TValue> list))
            {
                list = new List<TValue>();
                d.Map.Add(key, list);
            }
            list.Add(item);
            d.Count++;
        }

        // Removes every value of the key; returns how many were removed.
        public int Remove(TKey key)
        {
            Data d = Alive;
            lock (d)
            {
                if (!d.Map.TryGetValue(key, out List<TValue> list)) return 0;
                d.Map.Remove(key);
                d.Count -= list.Count;
                return list.Count;
            }
        }

        public void Clear()
        {
            Data d = Alive;
            lock (d)
            {
                d.Map.Clear();
                d.Count = 0;
            }
        }

        public bool ContainsKey(TKey key) => Alive.Map.ContainsKey(key);

        public int CountValuesForKey(TKey key) => Alive.Map.TryGetValue(key, out List<TValue> list) ? list.Count : 0;

        public bool TryGetFirstValue(TKey key, out TValue item, out NativeParallelMultiHashMapIterator<TKey> it)
        {
            it = new NativeParallelMultiHashMapIterator<TKey> { key = key, NextEntryIndex = 0, EntryIndex = -1 };
            return TryGetNextValue(out item, ref it);
        }

        public bool TryGetNextValue(out TValue item, ref NativeParallelMultiHashMapIterator<TKey> it)
        {
            Data d = Alive;
            if (d.Map.TryGetValue(it.key, out List<TValue> list) && it.NextEntryIndex >= 0 && it.NextEntryIndex < list.Count)
            {
                item = list[it.NextEntryIndex];
                it.EntryIndex = it.NextEntryIndex;
                it.NextEntryIndex++;
                return true;
            }
            item = default;
            it.EntryIndex = -1;
            it.NextEntryIndex = -1;
            return false;
        }

        public Enumerator GetValuesForKey(TKey key) => new Enumerator(this, key);

        // One entry per value, so a key with several values appears several times.
        public NativeArray<TKey> GetKeyArray(Allocator allocator)
        {
            Data d = Alive;
            var keys = new List<TKey>(d.Count);
            foreach (var pair in d.Map)
                for (int i = 0; i < pair.Value.Count; i++) keys.Add(pair.Key);
            return new NativeArray<TKey>(keys.ToArray(), allocator);
        }

        public NativeArray<TValue> GetValueArray(Allocator allocator)
        {
            Data d = Alive;
            var values = new List<TValue>(d.Count);
            foreach (var pair in d.Map) values.AddRange(pair.Value);
            return new NativeArray<TValue>(values.ToArray(), allocator);
        }

        public void Dispose()
        {
            Data d = Alive;
            d.Safety.Disposed = true;
            m_Data = null;
        }

        public JobHandle Dispose(JobHandle inputDeps)
        {
            inputDeps.Complete();
            Dispose();
            return default;
        }

        public ParallelWriter AsParallelWriter() => new ParallelWriter(Alive);

        // Adds from many jobs at once; never grows past Capacity (reserve it first).
        public struct ParallelWriter
        {
            private readonly Data m_Data;

            internal ParallelWriter(Data data) { m_Data = data; }

            public int Capacity => m_Data.Capacity;

            public void Add(TKey key, TValue item)
            {
                if (m_Data == null) throw new NullReferenceException("The NativeParallelMultiHashMap.ParallelWriter was not created");
                m_Data.Safety.CheckAlive("NativeParallelMultiHashMap");
                lock (m_Data)
                {
                    if (m_Data.Count >= m_Data.Capacity) throw new InvalidOperationException("HashMap is full");
                    AddLocked(m_Data, key, item);
                }
            }
        }

        // foreach over the values of one key.
        public struct Enumerator : IEnumerator<TValue>
        {
            private NativeParallelMultiHashMap<TKey, TValue> m_Map;
            private NativeParallelMultiHashMapIterator<TKey> m_Iterator;
            private TValue m_Current;
            private bool m_Started;

            internal Enumerator(NativeParallelMultiHashMap<TKey, TValue> map, TKey key)
            {
                m_Map = map;
                m_Iterator = new NativeParallelMultiHashMapIterator<TKey> { key = key };
                m_Current = default;
                m_Started = false;
            }

            public TValue Current => m_Current;
            object IEnumerator.Current => m_Current;

            public bool MoveNext()
            {
                if (!m_Started)
                {
                    m_Started = true;
                    return m_Map.TryGetFirstValue(m_Iterator.key, out m_Current, out m_Iterator);
                }
                return m_Map.TryGetNextValue(out m_Current, ref m_Iterator);
            }

            public void Reset() => m_Started = false;
            public void Dispose() { }
            public Enumerator GetEnumerator() => this;
        }
    }
}
