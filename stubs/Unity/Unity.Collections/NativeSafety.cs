// Part of the stand-in for Unity.Collections: shared disposal state of a native container and its copies (engine stand-in written for this project, not Unity's code).
using System;

namespace Unity.Collections
{
    // Every copy of a container struct shares one of these, so a dispose through any copy is seen by all.
    internal sealed class NativeSafety
    {
        public bool Disposed;

        public static void CheckAllocator(Allocator allocator)
        {
            if (allocator <= Allocator.None)
                throw new ArgumentException("Allocator must be Temp, TempJob or Persistent", nameof(allocator));
        }

        public void CheckAlive(string container)
        {
            if (Disposed) throw new ObjectDisposedException(container, $"The {container} has been deallocated, it is not allowed to access it");
        }
    }
}
