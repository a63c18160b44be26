using Unity.Entities;
using UnityEngine;

/// <summary>
/// Obstacle is a data-free tag; the box itself comes from BoxAuthoring.
/// </summary>
public class ObstacleAuthoring : MonoBehaviour
{
    class Baker : Baker<ObstacleAuthoring>
    {
        public override void Bake(ObstacleAuthoring authoring)
        {
            Entity entity = GetEntity(TransformUsageFlags.None);
            AddComponent<Obstacle>(entity);
        }
    }
}
