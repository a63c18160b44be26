/*
 * Component storing one Entity reference, Parent, on the entity it is added to.
 */
using Unity.Entities;
using UnityEngine;

public struct EntityHead : IComponentData
{
    public Entity Parent;
}
