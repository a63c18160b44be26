/*
 * Bakes a head part entity with an EntityHead component that points at its owning entity.
 * CombatEntityAuthoring sets that owner through SetParent when it adds this component in the
 * editor.
 */
using Unity.Entities;
using UnityEngine;

public class EntityHeadAuthoring : MonoBehaviour
{
    [SerializeField] private GameObject parent;
    public void SetParent(GameObject parent) { this.parent = parent; }

    public class Baker : Baker<EntityHeadAuthoring>
    {
        public override void Bake(EntityHeadAuthoring authoring)
        {
            Entity entity = GetEntity(TransformUsageFlags.Dynamic);

            Entity parent = GetEntity(authoring.parent.transform, TransformUsageFlags.Dynamic);

            AddComponent(entity, new EntityHead
            {
                Parent = parent
            });
        }
    }
}
