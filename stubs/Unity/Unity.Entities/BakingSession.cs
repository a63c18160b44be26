// Part of the stand-in for Unity's Unity.Entities baking: SubScene content and referenced prefabs to entities (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;

namespace Unity.Entities
{
    internal sealed class BakingSession
    {
        readonly EntityManager em;
        readonly object owner;
        readonly HashSet<GameObject> sceneObjects;
        readonly Dictionary<GameObject, Entity> entities = new Dictionary<GameObject, Entity>();
        readonly Dictionary<Entity, GameObject> objectOf = new Dictionary<Entity, GameObject>();
        readonly Dictionary<GameObject, TransformUsageFlags> flags = new Dictionary<GameObject, TransformUsageFlags>();
        readonly List<GameObject> made = new List<GameObject>();                                   // in entity creation order
        readonly Dictionary<GameObject, GameObject> prefabRootOf = new Dictionary<GameObject, GameObject>(); // prefab object -> its root
        readonly List<GameObject> prefabRoots = new List<GameObject>();
        GameObject baking;   // the object whose bakers are running

        BakingSession(World world, object owner, IEnumerable<GameObject> objects)
        {
            em = world.EntityManager;
            this.owner = owner;
            sceneObjects = new HashSet<GameObject>(objects);
        }

        // Bakes the given objects (a SubScene's content, in hierarchy order): OnValidate on each MonoBehaviour
        // first, as the editor does, then every baker of each component, object by object, then the transforms.
        // Every entity made, and every later instance of them, carries `owner`.
        internal static void Bake(World world, object owner, List<GameObject> objects)
        {
            var s = new BakingSession(world, owner, objects);
            s.Validate(objects);
            s.RunBakers(objects);
            s.Finish();
        }

        void Validate(List<GameObject> objects)
        {
            foreach (var go in objects)
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                    if (!mb.destroyed) Engine.Send(mb, "OnValidate");
        }

        void RunBakers(List<GameObject> objects)
        {
            foreach (var go in objects)
                foreach (var c in go.components.ToList())
                {
                    if (c.destroyed) continue;
                    foreach (var bakerType in BakersFor(c.GetType()))
                    {
                        var outer = baking;
                        baking = go;
                        try { ((IBakerRunner)Activator.CreateInstance(bakerType, true)).Run(this, c); }
                        catch (Exception e) { UnityEngine.Debug.LogException(e); }
                        finally { baking = outer; }
                    }
                }
        }

        internal Entity GetEntity(GameObject go, TransformUsageFlags usage)
        {
            if (go == null) return Entity.Null;
            if (!sceneObjects.Contains(go) && !prefabRootOf.ContainsKey(go))
            {
                if (!go.Root.dormant)
                {
                    UnityEngine.Debug.LogWarning($"Baking: '{go.name}' is neither in the SubScene being baked nor a prefab asset; its entity is Entity.Null.");
                    return Entity.Null;
                }
                BakePrefab(go.Root);
                if (!prefabRootOf.ContainsKey(go)) return Entity.Null;   // an inactive part of the prefab
            }
            var e = Ensure(go);
            flags[go] |= usage;
            return e;
        }

        Entity Ensure(GameObject go)
        {
            if (entities.TryGetValue(go, out var e)) return e;
            e = em.CreateEntity();
            em.store.Find(e).owner = owner;
            entities[go] = e;
            objectOf[e] = go;
            flags[go] = TransformUsageFlags.None;
            made.Add(go);
            return e;
        }

        // A prefab asset is baked once per session, its root first; its entities become one prefab group.
        void BakePrefab(GameObject root)
        {
            if (prefabRoots.Contains(root)) return;
            prefabRoots.Add(root);
            var objects = root.SelfAndDescendants(false).ToList();
            foreach (var o in objects) prefabRootOf[o] = root;
            Ensure(root);
            Validate(objects);
            RunBakers(objects);
        }

        internal void AddComponent(Entity entity, Type type, object value)
        {
            if (!objectOf.TryGetValue(entity, out var go) || go != baking)
                throw new InvalidOperationException($"Baking: a baker of '{baking?.name}' can only add components to that object's own entity.");
            var r = em.store.Get(entity);
            if (r.components.ContainsKey(type))
                throw new InvalidOperationException($"Baking: '{go.name}' already has a {type.Name}; a component can be added only once.");
            r.Put(type, value);
        }

        // Transforms from the accumulated usage flags, then Prefab tags and prefab groups.
        void Finish()
        {
            foreach (var go in made)
            {
                var f = flags[go];
                if ((f & TransformUsageFlags.ManualOverride) != 0 || (f & TransformUsageFlags.Dynamic) == 0) continue;
                var r = em.store.Get(entities[go]);
                if (r.components.ContainsKey(typeof(LocalTransform))) continue;
                var t = go.transform;
                var parent = (f & TransformUsageFlags.WorldSpace) != 0 ? null : DynamicAncestor(go);
                if (parent == null)
                {
                    r.Put(typeof(LocalTransform), LocalTransform.FromPositionRotationScale(t.position, t.rotation, UniformScale(t.lossyScale)));
                }
                else
                {
                    var p = parent.transform;
                    quaternion rotation = math.mul(math.inverse((quaternion)p.rotation), (quaternion)t.rotation);
                    float ps = UniformScale(p.lossyScale);
                    r.Put(typeof(LocalTransform), LocalTransform.FromPositionRotationScale(
                        p.InverseTransformPoint(t.position), rotation, ps == 0 ? 0 : UniformScale(t.lossyScale) / ps));
                    r.Put(typeof(Parent), new Parent { Value = entities[parent] });
                }
            }
            foreach (var root in prefabRoots)
            {
                var members = made.Where(o => prefabRootOf.TryGetValue(o, out var rt) && rt == root).Select(o => entities[o]).ToList();
                foreach (var e in members) em.store.Get(e).Put(typeof(Prefab), default(Prefab));
                em.store.SetGroup(entities[root], members);
            }
        }

        // The nearest ancestor in the same SubScene or prefab whose entity is Dynamic.
        GameObject DynamicAncestor(GameObject go)
        {
            prefabRootOf.TryGetValue(go, out var scope);
            for (var t = go.transform.parent; t != null; t = t.parent)
            {
                var a = t.gameObject;
                bool same = scope != null ? prefabRootOf.TryGetValue(a, out var s) && s == scope : sceneObjects.Contains(a);
                if (!same) return null;
                if (flags.TryGetValue(a, out var f) && (f & TransformUsageFlags.Dynamic) != 0 && (f & TransformUsageFlags.ManualOverride) == 0)
                    return a;
            }
            return null;
        }

        // LocalTransform holds a uniform scale only; a non-uniform scale is left out (1).
        static float UniformScale(Vector3 s)
        {
            float tolerance = 1e-5f * Math.Max(1f, Math.Abs(s.x));
            return Math.Abs(s.x - s.y) <= tolerance && Math.Abs(s.x - s.z) <= tolerance ? s.x : 1f;
        }

        // ---------------- baker discovery ----------------

        static readonly Dictionary<Type, List<Type>> bakers = new Dictionary<Type, List<Type>>();
        static int scannedAssemblies = -1;

        static List<Type> BakersFor(Type authoring)
        {
            lock (bakers)
            {
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                if (assemblies.Length != scannedAssemblies)
                {
                    scannedAssemblies = assemblies.Length;
                    bakers.Clear();
                    string standIn = typeof(BakingSession).Assembly.GetName().Name;
                    foreach (var asm in assemblies)
                    {
                        if (asm.IsDynamic || !asm.GetReferencedAssemblies().Any(n => n.Name == standIn)) continue;
                        Type[] types;
                        try { types = asm.GetTypes(); }
                        catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                        foreach (var t in types)
                        {
                            if (t.IsAbstract || t.ContainsGenericParameters) continue;
                            for (var b = t.BaseType; b != null; b = b.BaseType)
                                if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Baker<>))
                                {
                                    var a = b.GetGenericArguments()[0];
                                    if (!bakers.TryGetValue(a, out var list)) bakers[a] = list = new List<Type>();
                                    list.Add(t);
                                    break;
                                }
                        }
                    }
                }
                return bakers.TryGetValue(authoring, out var found) ? found : new List<Type>();
            }
        }
    }
}
