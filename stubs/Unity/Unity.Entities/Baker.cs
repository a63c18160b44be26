// Stand-in for Unity's Unity.Entities.Baker<TAuthoring>, TransformUsageFlags and baking: SubScene content and referenced prefabs to entities (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;

namespace Unity.Entities
{
    [Flags]
    public enum TransformUsageFlags { None = 0, Dynamic = 2 }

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

        // The entity of the authoring component's GameObject (made on first request); the flags of every request
        // for an object decide its transform components once all bakers have run.
        public Entity GetEntity(TransformUsageFlags flags) => session.GetEntity(target, flags);

        // Another object of the same SubScene, or a prefab asset (baked once into prefab entities).
        public Entity GetEntity(GameObject authoring, TransformUsageFlags flags) => session.GetEntity(authoring, flags);
        public Entity GetEntity(Component authoring, TransformUsageFlags flags) => session.GetEntity(authoring == null ? null : authoring.gameObject, flags);

        public void AddComponent<T>(Entity entity, in T component) where T : struct, IComponentData => session.store.Get(entity).components.Add(typeof(T), component);
        public void AddComponent<T>(Entity entity) where T : struct, IComponentData => AddComponent(entity, default(T));
    }

    internal sealed class BakingSession
    {
        internal EntityStore store;
        object owner;
        HashSet<GameObject> sceneObjects;
        ILookup<Type, Type> bakers;
        readonly OrderedDictionary<GameObject, Entity> entities = new OrderedDictionary<GameObject, Entity>();   // in creation order
        readonly Dictionary<GameObject, TransformUsageFlags> flags = new Dictionary<GameObject, TransformUsageFlags>();
        readonly Dictionary<GameObject, GameObject> prefabRootOf = new Dictionary<GameObject, GameObject>();   // prefab object -> its root

        // Bakes the given objects (a SubScene's content, in hierarchy order), then the transforms and prefab
        // groups. Every entity made, and every later instance of them, carries `owner`.
        internal static void Bake(World world, object owner, List<GameObject> objects)
        {
            var s = new BakingSession
            {
                store = world.store,
                owner = owner,
                sceneObjects = new HashSet<GameObject>(objects),
                bakers = World.GameTypes().Select(t => (t, a: AuthoringOf(t))).Where(x => x.a != null).ToLookup(x => x.a, x => x.t),
            };
            s.Run(objects);
            s.Finish();
        }

        static Type AuthoringOf(Type baker)
        {
            for (var b = baker.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Baker<>)) return b.GetGenericArguments()[0];
            return null;
        }

        // OnValidate on each MonoBehaviour first, as the editor does, then every baker of each component, object by object.
        void Run(List<GameObject> objects)
        {
            foreach (var go in objects)
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                    if (!mb.destroyed) Engine.Send(mb, "OnValidate");
            foreach (var go in objects)
                foreach (var c in go.components.ToList())
                    foreach (var bakerType in bakers[c.GetType()])
                        if (!c.destroyed)
                            try { ((IBakerRunner)Activator.CreateInstance(bakerType, true)).Run(this, c); }
                            catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }

        internal Entity GetEntity(GameObject go, TransformUsageFlags usage)
        {
            if (go == null) return Entity.Null;
            if (!sceneObjects.Contains(go) && !prefabRootOf.ContainsKey(go))
            {
                // A prefab asset is baked once per session, its root first; its entities become one prefab group.
                var root = go.Root;
                if (!root.dormant || prefabRootOf.ContainsKey(root)) return Entity.Null;
                var objects = root.SelfAndDescendants(false).ToList();
                prefabRootOf[root] = root;
                foreach (var o in objects) prefabRootOf[o] = root;
                GetEntity(root, 0);
                Run(objects);
                if (!prefabRootOf.ContainsKey(go)) return Entity.Null;   // an inactive part of the prefab
            }
            if (!entities.TryGetValue(go, out var e))
            {
                var r = store.Create();
                r.owner = owner;
                entities[go] = e = r.entity;
            }
            flags[go] = flags.GetValueOrDefault(go) | usage;
            return e;
        }

        // LocalTransform (and Parent under a Dynamic ancestor) for Dynamic objects, then Prefab tags and prefab groups.
        void Finish()
        {
            foreach (var (go, e) in entities)
            {
                if ((flags[go] & TransformUsageFlags.Dynamic) == 0) continue;
                var c = store.Get(e).components;
                var t = go.transform;
                var p = DynamicAncestor(go)?.transform;
                c.TryAdd(typeof(LocalTransform), p == null
                    ? new LocalTransform { Position = t.position, Rotation = t.rotation, Scale = UniformScale(t.lossyScale) }
                    : new LocalTransform
                    {
                        Position = p.InverseTransformPoint(t.position),
                        Rotation = math.mul(math.inverse((quaternion)p.rotation), t.rotation),
                        Scale = UniformScale(t.lossyScale) / UniformScale(p.lossyScale),
                    });
                if (p != null) c[typeof(Parent)] = new Parent { Value = entities[p.gameObject] };
            }
            foreach (var group in prefabRootOf.Where(kv => entities.ContainsKey(kv.Key)).GroupBy(kv => kv.Value))
            {
                var members = group.Select(kv => entities[kv.Key]).ToList();
                foreach (var m in members) store.Get(m).components[typeof(Prefab)] = default(Prefab);
                store.groups[entities[group.Key]] = members;
            }
        }

        // The nearest ancestor in the same SubScene or prefab whose entity is Dynamic.
        GameObject DynamicAncestor(GameObject go)
        {
            var scope = prefabRootOf.GetValueOrDefault(go);
            for (var t = go.transform.parent; t != null; t = t.parent)
            {
                var a = t.gameObject;
                if (scope != null ? prefabRootOf.GetValueOrDefault(a) != scope : !sceneObjects.Contains(a)) return null;
                if ((flags.GetValueOrDefault(a) & TransformUsageFlags.Dynamic) != 0) return a;
            }
            return null;
        }

        // LocalTransform holds a uniform scale only; a non-uniform scale is left out (1).
        static float UniformScale(Vector3 s)
            => Math.Abs(s.x - s.y) <= 1e-5f * Math.Max(1f, Math.Abs(s.x)) && Math.Abs(s.x - s.z) <= 1e-5f * Math.Max(1f, Math.Abs(s.x)) ? s.x : 1f;
    }
}
