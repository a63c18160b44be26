// Stand-in for Unity HDRP's volume components LiftGammaGain, Bloom and MotionBlur (UnityEngine.Rendering.HighDefinition): stored settings only (engine stand-in written for this project, not Unity's code).
namespace UnityEngine.Rendering.HighDefinition;

public sealed class LiftGammaGain : VolumeComponent
{
    public Vector4Parameter gamma = new(new Vector4(1f, 1f, 1f, 0f)), gain = new(new Vector4(1f, 1f, 1f, 0f));
}

public sealed class Bloom : VolumeComponent { }

public sealed class MotionBlur : VolumeComponent { }
