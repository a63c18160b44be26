/*
 * Bakes an entity with no transform usage that carries the Ground tag component.
 */
using Unity.Entities;
using UnityEngine;
public class GroundAuthoring : MonoBehaviour
{
    class Baker : Baker<GroundAuthoring>
    {
        public override void Bake(GroundAuthoring authoring)
        {
            Entity entity = GetEntity(TransformUsageFlags.None);
            AddComponent<Ground>(entity);
        }
    }
}
