// Stand-in for Unity.Collections' NativeSortExtension (Sort on native containers) (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;

namespace Unity.Collections
{
    public static class NativeSortExtension
    {
        public static void Sort<T>(this NativeArray<T> array) where T : struct, IComparable<T>
        {
            array.CheckAlive();
            Array.Sort(array.m_Items, 0, array.Length);
        }

        public static void Sort<T, U>(this NativeArray<T> array, U comp) where T : struct where U : IComparer<T>
        {
            array.CheckAlive();
            Array.Sort(array.m_Items, 0, array.Length, comp);
        }

        public static void Sort<T>(this NativeList<T> list) where T : struct, IComparable<T> => list.AsArray().Sort();

        public static void Sort<T, U>(this NativeList<T> list, U comp) where T : struct where U : IComparer<T> => list.AsArray().Sort(comp);
    }
}
