// Stand-in for Unity's Unity.Entities.ComponentType (engine stand-in written for this project, not Unity's code).
using System;

namespace Unity.Entities
{
    public struct ComponentType : IEquatable<ComponentType>
    {
        public enum AccessMode { ReadWrite, ReadOnly }

        internal Type type;
        public AccessMode AccessModeType;

        public static ComponentType ReadOnly<T>() => new ComponentType { type = typeof(T), AccessModeType = AccessMode.ReadOnly };
        public static ComponentType ReadWrite<T>() => new ComponentType { type = typeof(T), AccessModeType = AccessMode.ReadWrite };
        public static implicit operator ComponentType(Type type) => new ComponentType { type = type, AccessModeType = AccessMode.ReadWrite };

        public bool Equals(ComponentType other) => type == other.type && AccessModeType == other.AccessModeType;
        public override bool Equals(object obj) => obj is ComponentType c && Equals(c);
        public override int GetHashCode() => (type?.GetHashCode() ?? 0) ^ (int)AccessModeType;
        public override string ToString() => type == null ? "None" : type.Name;
    }
}
