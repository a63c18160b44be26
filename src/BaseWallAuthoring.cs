/*
 * Bakes an inspector-only climb speed into a BaseWall component on an entity that keeps a dynamic
 * transform.
 */
using Unity.Entities;
using UnityEngine;

public class BaseWallAuthoring : MonoBehaviour
{
    [SerializeField]
    private float climbSpeed;
    public class Baker : Baker<BaseWallAuthoring>
    {
        public override void Bake(BaseWallAuthoring authoring)
        {
            Entity entity = this.GetEntity(TransformUsageFlags.Dynamic);

            AddComponent(entity, new BaseWall
            {
                climbSpeed = authoring.climbSpeed
            });
        }
    }
}
