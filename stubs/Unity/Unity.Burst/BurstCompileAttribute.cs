// Stand-in for Unity's Unity.Burst.BurstCompileAttribute (engine stand-in written for this project, not Unity's code).
using System;

namespace Unity.Burst
{
    // Marker only: the stand-in runs the plain C# code.
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Assembly)]
    public class BurstCompileAttribute : Attribute
    {
        public BurstCompileAttribute() { }
        public bool CompileSynchronously { get; set; }
        public bool DisableSafetyChecks { get; set; }
        public bool Debug { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class BurstDiscardAttribute : Attribute { }
}
