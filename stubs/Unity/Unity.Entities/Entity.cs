// Stand-in for Unity's Unity.Entities.Entity, IComponentData, Prefab, ComponentType and the system and job attributes (engine stand-in written for this project, not Unity's code).
using System;

namespace Unity.Entities
{
    // Entity.Null is (0, 0); live entities have Index >= 1; command-buffer placeholders have a negative Index.
    public record struct Entity
    {
        public int Index;
        public int Version;
        public static Entity Null => default;
    }

    public interface IComponentData { }

    // Marks prefab entities: queries and jobs skip them; EntityManager.Instantiate drops it on the copies.
    public struct Prefab : IComponentData { }

    public struct ComponentType
    {
        internal Type type;
        public static ComponentType ReadOnly<T>() => typeof(T);
        public static ComponentType ReadWrite<T>() => typeof(T);
        public static implicit operator ComponentType(Type type) => new ComponentType { type = type };
    }

    public sealed class UpdateInGroupAttribute(Type groupType) : Attribute { public Type GroupType => groupType; }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class UpdateBeforeAttribute(Type systemType) : Attribute { public Type SystemType => systemType; }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class UpdateAfterAttribute(Type systemType) : Attribute { public Type SystemType => systemType; }

    // IJobEntity: the job's query also requires these component types.
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class WithAllAttribute(params Type[] types) : Attribute { public Type[] Types => types; }

    // IJobEntity: the job's query excludes entities having any of these component types.
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class WithNoneAttribute(params Type[] types) : Attribute { public Type[] Types => types; }

    // IJobEntity: an int parameter of Execute that receives the entity's index within the job's query.
    public sealed class EntityIndexInQueryAttribute : Attribute { }
}
