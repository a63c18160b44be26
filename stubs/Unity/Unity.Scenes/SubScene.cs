// Stand-in for Unity's Unity.Scenes.SubScene (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Entities;
using UnityEngine;

namespace Unity.Scenes
{
    // The objects under it are authoring data: when it wakes they are baked into the default world and become
    // dormant (never woken, updated or found as live objects). When it is destroyed (e.g. its scene unloads),
    // the entities it made go too, and so do the instances made from them.
    public class SubScene : MonoBehaviour
    {
        [NonSerialized] bool baked;
        [NonSerialized] World world;

        void OnEnable()
        {
            if (baked) return;
            baked = true;
            world = World.DefaultGameObjectInjectionWorld;
            var children = transform.children.Select(c => c.gameObject).ToList();
            var objects = new List<GameObject>();
            foreach (var child in children) objects.AddRange(child.SelfAndDescendants(false));
            // Dormant first, so components that OnValidate adds are not woken either.
            foreach (var child in children) child.dormant = true;
            BakingSession.Bake(world, this, objects);
        }

        void OnDestroy()
        {
            if (world == null || !world.IsCreated) return;
            foreach (var r in world.store.All())
                if (r.owner == (object)this) world.store.Destroy(r.entity);
        }
    }
}
