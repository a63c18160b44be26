// Stand-in for Unity's Unity.Transforms.LocalTransform and Parent (engine stand-in written for this project, not Unity's code).
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.Transforms
{
    // Position, rotation and uniform scale, relative to the Parent entity if there is one, else to the world.
    public struct LocalTransform : IComponentData
    {
        public float3 Position;
        public float Scale;
        public quaternion Rotation;
    }

    // The entity whose space this entity's LocalTransform is in.
    public struct Parent : IComponentData
    {
        public Entity Value;
    }
}
