/*
 * Bakes a body part entity with an EntityBody component that points at its owning entity.
 * CombatEntityAuthoring sets that owner through SetParent when it adds this component in the
 * editor.
 */
using Unity.Entities;
using UnityEngine;

public class EntityBodyAuthoring : MonoBehaviour
{
    [SerializeField] private GameObject parent;
    public void SetParent(GameObject parent) { this.parent = parent; }

    public class Baker : Baker<EntityBodyAuthoring>
    {
        public override void Bake(EntityBodyAuthoring authoring)
        {
            Entity entity = GetEntity(TransformUsageFlags.Dynamic);

            Entity parent = GetEntity(authoring.parent.transform, TransformUsageFlags.Dynamic);

            AddComponent(entity, new EntityBody
            {
                Parent = parent
            });
        }
    }
}
