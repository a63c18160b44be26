// Stand-in for Unity's Unity.Scenes.SubScene (engine stand-in written for this project, not Unity's code).
using System;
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
        [NonSerialized] World world;

        void OnEnable()
        {
            if (world != null) return;
            world = World.DefaultGameObjectInjectionWorld;
            var children = transform.children.Select(c => c.gameObject).ToList();
            var objects = children.SelectMany(c => c.SelfAndDescendants(false)).ToList();
            // Dormant first, so components that OnValidate adds are not woken either.
            foreach (var child in children) child.dormant = true;
            BakingSession.Bake(world, this, objects);
        }

        void OnDestroy()
        {
            if (world?.IsCreated == true)
                foreach (var r in world.store.ordered.ToList())
                    if (r.owner == (object)this) world.store.Destroy(r.entity);
        }
    }
}
