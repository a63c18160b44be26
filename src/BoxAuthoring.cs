/*
 * Runs only during baking: the values are read once from the GameObject and stored on the entity
 * as plain data.
 */
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;

/// <summary>
/// Bakes the object's BoxCollider into a world-space Box: centre, rotation and its inverse, and half the
/// scaled size.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class BoxAuthoring : MonoBehaviour
{
    [Tooltip("Richtung, in die an dieser Box geklettert wird")]
    [SerializeField] private Vector3 direction = Vector3.up;

    class Baker : Baker<BoxAuthoring>
    {
        public override void Bake(BoxAuthoring authoring)
        {
            // None gives the entity no transform components, so Box is the only record of where
            // the collider stood at bake time.
            Entity entity = GetEntity(TransformUsageFlags.None);
            var collider = authoring.GetComponent<BoxCollider>();
            Transform t = authoring.transform;
            quaternion rotation = t.rotation;

            // A size of (2, 1, 4) at lossy scale (1, -2, 0.5) gives half extents of (1, 1, 1); abs
            // keeps a mirrored axis positive.
            AddComponent(entity, new Box
            {
                position = t.TransformPoint(collider.center),
                rotation = rotation,
                inverseRotation = math.inverse(rotation),
                halfExtents = math.abs((float3)Vector3.Scale(collider.size, t.lossyScale)) * 0.5f,
                direction = authoring.direction,
            });
        }
    }
}
