// Stand-in for Unity's Unity.Entities.Entity, IComponentData and the Prefab tag (engine stand-in written for this project, not Unity's code).
using System;

namespace Unity.Entities
{
    // A handle: Index names a slot of the world's entity table, Version tells reuses of that slot apart.
    // Entity.Null is (0, 0); live entities have Version >= 1; command-buffer placeholders have a negative Index.
    public struct Entity : IEquatable<Entity>, IComparable<Entity>
    {
        public int Index;
        public int Version;

        public static Entity Null => default;

        public static bool operator ==(Entity a, Entity b) => a.Index == b.Index && a.Version == b.Version;
        public static bool operator !=(Entity a, Entity b) => !(a == b);
        public bool Equals(Entity other) => this == other;
        public override bool Equals(object obj) => obj is Entity e && this == e;
        public override int GetHashCode() => Index * 397 ^ Version;
        public int CompareTo(Entity other) => Index != other.Index ? Index.CompareTo(other.Index) : Version.CompareTo(other.Version);
        public override string ToString() => this == Null ? "Entity.Null" : $"Entity({Index}:{Version})";
    }

    public interface IComponentData { }

    // Marks prefab entities: queries and jobs skip them; EntityManager.Instantiate drops it on the copies.
    public struct Prefab : IComponentData { }
}
