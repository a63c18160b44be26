// Stand-in for Unity.Collections' job-safety attributes ReadOnly, WriteOnly, NativeDisableParallelForRestriction (engine stand-in written for this project, not Unity's code).
using System;

namespace Unity.Collections
{
    // Markers only: jobs here run at once on the calling thread.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property)]
    public sealed class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property)]
    public sealed class WriteOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableParallelForRestrictionAttribute : Attribute { }
}
