/*
 * Tags an entity with GlobalExplosionVFX at bake time. The baker never reads the VisualEffect
 * reference, so that reference stays only on the GameObject.
 */
using UnityEngine;
using UnityEngine.VFX;
using Unity.Entities;

public class ExplosionVFXAuthoring : MonoBehaviour
{
    public VisualEffect visualEffect;
}

public class ExplosionVFXBaker : Baker<ExplosionVFXAuthoring>
{
    public override void Bake(ExplosionVFXAuthoring authoring)
    {
        Entity entity = GetEntity(TransformUsageFlags.None);
        // Fügt eine leere Komponente hinzu (Tagging)
        AddComponent<GlobalExplosionVFX>(entity);
    }
}
