// Stand-in for Unity's Unity.Burst.BurstCompileAttribute (engine stand-in written for this project, not Unity's code).
namespace Unity.Burst
{
    // Marker only: the stand-in runs the plain C# code.
    public class BurstCompileAttribute : System.Attribute { }
}
