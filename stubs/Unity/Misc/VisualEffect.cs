// Stand-in for Unity's UnityEngine.VFX.VisualEffect component: nothing is simulated (engine stand-in written for this project, not Unity's code).
namespace UnityEngine.VFX;

public class VisualEffect : Behaviour { }
