using Unity.Entities;
using UnityEngine;

/// <summary>
/// Climb is a data-free tag; the climb direction is set on BoxAuthoring.
/// </summary>
public class ClimbAuthoring : MonoBehaviour
{
    class Baker : Baker<ClimbAuthoring>
    {
        public override void Bake(ClimbAuthoring authoring)
        {
            Entity entity = GetEntity(TransformUsageFlags.None);
            AddComponent<Climb>(entity);
        }
    }
}
