/*
 * Bakes a dynamic entity that carries both an empty Tower and an empty Unit component, so it
 * matches queries for either one.
 */
using Unity.Entities;
using UnityEngine;

public class DefenseTowerAuthoring : MonoBehaviour
{
    public class Baker : Baker<DefenseTowerAuthoring>
    {
        public override void Bake(DefenseTowerAuthoring authoring)
        {
            Entity entity = GetEntity(TransformUsageFlags.Dynamic);

            AddComponent(entity, new Tower
            {
                
            });

            AddComponent(entity, new Unit
            {
                
            });
        }
    }
}
