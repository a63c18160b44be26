// Stand-in for Unity's Unity.Transforms.LocalTransform (engine stand-in written for this project, not Unity's code).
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

        public static readonly LocalTransform Identity = new LocalTransform { Scale = 1f, Rotation = quaternion.identity };

        public static LocalTransform FromPosition(float3 position)
            => new LocalTransform { Position = position, Scale = 1f, Rotation = quaternion.identity };

        public static LocalTransform FromPositionRotation(float3 position, quaternion rotation)
            => new LocalTransform { Position = position, Scale = 1f, Rotation = rotation };

        public static LocalTransform FromPositionRotationScale(float3 position, quaternion rotation, float scale)
            => new LocalTransform { Position = position, Scale = scale, Rotation = rotation };

        public float3 Forward() => math.rotate(Rotation, new float3(0f, 0f, 1f));
        public float3 Right() => math.rotate(Rotation, new float3(1f, 0f, 0f));
        public float3 Up() => math.rotate(Rotation, new float3(0f, 1f, 0f));
    }
}
