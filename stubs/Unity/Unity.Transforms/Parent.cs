// Stand-in for Unity's Unity.Transforms.Parent (engine stand-in written for this project, not Unity's code).
using Unity.Entities;

namespace Unity.Transforms
{
    // The entity whose space this entity's LocalTransform is in.
    public struct Parent : IComponentData
    {
        public Entity Value;
    }
}
