/*
 * Bakes the GameObject's world position, read at bake time, into a BaseTargetPoint component on an
 * entity with no transform usage.
 */
using Unity.Entities;
using UnityEngine;

public class BaseTargetAuthoring : MonoBehaviour
{
    
    public class Baker : Baker<BaseTargetAuthoring>
    {
        public override void Bake(BaseTargetAuthoring authoring)
        {
            Entity entity = this.GetEntity(TransformUsageFlags.None);

            AddComponent(entity, new BaseTargetPoint
            {
                Position = authoring.transform.position,
            });
        }
    }
}
