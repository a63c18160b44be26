// Stand-in for Unity's Unity.Entities.SystemAPI (engine stand-in written for this project, not Unity's code).
using System;

namespace Unity.Entities
{
    // Acts on the world of the system that is being created or updated (the world sets it around each call).
    public static class SystemAPI
    {
        internal static SystemState current;

        static SystemState Current => current ?? throw new InvalidOperationException(
            "SystemAPI can only be used inside a system's OnCreate, OnUpdate or OnDestroy.");

        public static TimeData Time => Current.world.Time;

        static EntityQuery Query<T>() => new EntityQuery(Current.world.store, new ComponentType[] { typeof(T) }, null);

        public static T GetSingleton<T>() where T : struct, IComponentData => Query<T>().GetSingleton<T>();
        public static Entity GetSingletonEntity<T>() where T : struct, IComponentData => Query<T>().GetSingletonEntity();
        public static bool HasSingleton<T>() where T : struct, IComponentData => Query<T>().CalculateEntityCount() == 1;
    }
}
