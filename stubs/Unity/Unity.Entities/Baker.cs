// Stand-in for Unity's Unity.Entities.Baker<TAuthoring> and TransformUsageFlags (engine stand-in written for this project, not Unity's code).
using System;
using UnityEngine;

namespace Unity.Entities
{
    [Flags]
    public enum TransformUsageFlags
    {
        None = 0,
        Renderable = 1,
        Dynamic = 2,
        WorldSpace = 4,
        NonUniformScale = 8,
        ManualOverride = 16,
    }

    internal interface IBakerRunner
    {
        void Run(BakingSession session, Component authoring);
    }

    // Turns one authoring component into entity data. A SubScene runs every baker of each of its components
    // (bakers are found by reflection: any non-abstract subclass of Baker<T> for the component's exact type).
    public abstract class Baker<TAuthoring> : IBakerRunner where TAuthoring : Component
    {
        BakingSession session;
        GameObject target;

        public abstract void Bake(TAuthoring authoring);

        void IBakerRunner.Run(BakingSession s, Component authoring)
        {
            session = s;
            target = authoring.gameObject;
            Bake((TAuthoring)authoring);
        }

        BakingSession Session => session ?? throw new InvalidOperationException("A Baker can only be used while a SubScene is being baked.");

        // The entity of the authoring component's GameObject (made on first request); the flags of every request
        // for an object decide its transform components once all bakers have run.
        public Entity GetEntity(TransformUsageFlags flags) => Session.GetEntity(target, flags);

        // Another object of the same SubScene, or a prefab asset (baked once into prefab entities).
        public Entity GetEntity(GameObject authoring, TransformUsageFlags flags) => Session.GetEntity(authoring, flags);

        public Entity GetEntity(Component authoring, TransformUsageFlags flags)
            => authoring == null ? Entity.Null : Session.GetEntity(authoring.gameObject, flags);

        public void AddComponent<T>(Entity entity, in T component) where T : struct, IComponentData
            => Session.AddComponent(entity, typeof(T), component);

        public void AddComponent<T>(Entity entity) where T : struct, IComponentData
            => Session.AddComponent(entity, typeof(T), default(T));
    }
}
