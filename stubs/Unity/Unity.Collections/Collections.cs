// Stand-in for Unity.Collections' Allocator and job-safety attributes ReadOnly, WriteOnly, NativeDisableParallelForRestriction (engine stand-in written for this project, not Unity's code).
using System;

namespace Unity.Collections
{
    public enum Allocator { Invalid, None, Temp, TempJob, Persistent }

    // Markers only: jobs here run at once on the calling thread.
    public sealed class ReadOnlyAttribute : Attribute { }
    public sealed class WriteOnlyAttribute : Attribute { }
    public sealed class NativeDisableParallelForRestrictionAttribute : Attribute { }
}
