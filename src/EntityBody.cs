/*
 * Component storing one Entity reference, Parent, on the entity it is added to.
 */
using Unity.Entities;

public struct EntityBody : IComponentData
{
    public Entity Parent;
}
