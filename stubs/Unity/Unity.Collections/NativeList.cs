// Stand-in for Unity's Unity.Collections.NativeList<T> (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Unity.Jobs;

namespace Unity.Collections
{
    // Growable list backed by a managed array. Copies of the struct share one list; default is not created.
    public struct NativeList<T> : IDisposable, IEnumerable<T> where T : struct
    {
        internal sealed class Data
        {
            public T[] Items;
            public int Length;
            public readonly NativeSafety Safety = new NativeSafety();
            public Allocator Allocator;
        }

        internal Data m_Data;

        public NativeList(Allocator allocator) : this(1, allocator) { }

        public NativeList(int initialCapacity, Allocator allocator)
        {
            if (initialCapacity < 0) throw new ArgumentOutOfRangeException(nameof(initialCapacity), "Capacity must be >= 0");
            NativeSafety.CheckAllocator(allocator);
            m_Data = new Data { Items = new T[RoundCapacity(initialCapacity)], Allocator = allocator };
        }

        // Capacity is kept at least one 64-byte cache line of elements and a power of two.
        private static int RoundCapacity(int capacity)
        {
            int c = Math.Max(capacity, Math.Max(1, 64 / Unsafe.SizeOf<T>()));
            int p = 1;
            while (p < c) p <<= 1;
            return p;
        }

        public bool IsCreated => m_Data != null;
        public bool IsEmpty => Length == 0;

        private Data Alive
        {
            get
            {
                if (m_Data == null) throw new NullReferenceException("The NativeList was not created");
                m_Data.Safety.CheckAlive("NativeList");
                return m_Data;
            }
        }

        public int Length
        {
            get => Alive.Length;
            set
            {
                Data d = Alive;
                if (value < 0) throw new ArgumentOutOfRangeException(nameof(value));
                if (value > d.Items.Length) Grow(d, value);
                if (value < d.Length) Array.Clear(d.Items, value, d.Length - value);
                d.Length = value;
            }
        }

        public int Capacity
        {
            get => Alive.Items.Length;
            set
            {
                Data d = Alive;
                if (value < d.Length) throw new ArgumentOutOfRangeException(nameof(value), "Capacity must be >= Length");
                Array.Resize(ref d.Items, RoundCapacity(value));
            }
        }

        private static void Grow(Data d, int needed)
        {
            int cap = Math.Max(d.Items.Length, 1);
            while (cap < needed) cap *= 2;
            Array.Resize(ref d.Items, RoundCapacity(cap));
        }

        public T this[int index]
        {
            get
            {
                Data d = Alive;
                CheckIndex(d, index);
                return d.Items[index];
            }
            set
            {
                Data d = Alive;
                CheckIndex(d, index);
                d.Items[index] = value;
            }
        }

        private static void CheckIndex(Data d, int index)
        {
            if ((uint)index >= (uint)d.Length)
                throw new IndexOutOfRangeException($"Index {index} is out of range in NativeList of '{d.Length}' Length.");
        }

        public void Add(in T value)
        {
            Data d = Alive;
            if (d.Length == d.Items.Length) Grow(d, d.Length + 1);
            d.Items[d.Length++] = value;
        }

        public void AddNoResize(T value) => AddNoResize(Alive, value);

        private static void AddNoResize(Data d, T value)
        {
            lock (d)
            {
                if (d.Length >= d.Items.Length)
                    throw new InvalidOperationException($"AddNoResize assumes that list capacity is sufficient (Capacity {d.Items.Length}, Length {d.Length})!");
                d.Items[d.Length++] = value;
            }
        }

        public void AddRange(NativeArray<T> array)
        {
            array.CheckAlive();
            Data d = Alive;
            int n = array.Length;
            if (d.Length + n > d.Items.Length) Grow(d, d.Length + n);
            Array.Copy(array.m_Items, 0, d.Items, d.Length, n);
            d.Length += n;
        }

        public void Clear()
        {
            Data d = Alive;
            Array.Clear(d.Items, 0, d.Length);
            d.Length = 0;
        }

        // Removes the element and shifts the ones after it down (keeps order).
        public void RemoveAt(int index)
        {
            Data d = Alive;
            CheckIndex(d, index);
            Array.Copy(d.Items, index + 1, d.Items, index, d.Length - index - 1);
            d.Items[--d.Length] = default;
        }

        // Removes the element by moving the last one into its place (does not keep order).
        public void RemoveAtSwapBack(int index)
        {
            Data d = Alive;
            CheckIndex(d, index);
            d.Items[index] = d.Items[d.Length - 1];
            d.Items[--d.Length] = default;
        }

        // A NativeArray over the list's current elements (valid until the list grows or is disposed).
        public NativeArray<T> AsArray()
        {
            Data d = Alive;
            return new NativeArray<T>(d.Items, d.Length, d.Safety);
        }

        public T[] ToArray()
        {
            Data d = Alive;
            var result = new T[d.Length];
            Array.Copy(d.Items, result, d.Length);
            return result;
        }

        public NativeArray<T> ToArray(Allocator allocator) => new NativeArray<T>(ToArray(), allocator);

        public void Dispose()
        {
            Data d = Alive;
            d.Safety.Disposed = true;
            d.Items = null;
            m_Data = null;
        }

        public JobHandle Dispose(JobHandle inputDeps)
        {
            inputDeps.Complete();
            Dispose();
            return default;
        }

        public NativeArray<T>.Enumerator GetEnumerator() => new NativeArray<T>.Enumerator(AsArray());
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public ParallelWriter AsParallelWriter() => new ParallelWriter(Alive);

        // Adds from many jobs at once; never grows the list (reserve Capacity first).
        public struct ParallelWriter
        {
            private readonly Data m_Data;

            internal ParallelWriter(Data data) { m_Data = data; }

            public void AddNoResize(T value)
            {
                if (m_Data == null) throw new NullReferenceException("The NativeList.ParallelWriter was not created");
                m_Data.Safety.CheckAlive("NativeList");
                NativeList<T>.AddNoResize(m_Data, value);
            }
        }
    }
}
