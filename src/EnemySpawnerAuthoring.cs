/*
 * Bakes spawner settings and a baked prefab entity into an EnemySpawner component. The prefab
 * GameObject is converted as a dynamic entity, so spawning code can instantiate it by reference.
 */
using Unity.Entities;
using UnityEngine;

public class EnemySpawnerAuthoring : MonoBehaviour
{
    public GameObject Prefab;
    public int current = 0;
    public int amount = 1000;
    public float range = 100;
    public float timing = 0.25f;
    public int saturation = 100;
    
    public class Baker : Baker<EnemySpawnerAuthoring>
    {
        public override void Bake(EnemySpawnerAuthoring authoring)
        {
            Entity entity = GetEntity(TransformUsageFlags.Dynamic);

            // Prefab must be assigned in the inspector for the bake to resolve a prefab entity.
            Entity prefab = GetEntity(authoring.Prefab, TransformUsageFlags.Dynamic);

            AddComponent(entity, new EnemySpawner
            {
               Prefab = prefab,
               amount = authoring.amount,
               range = authoring.range,
               timing = authoring.timing,
               saturation = authoring.saturation
            });
        }
    }
}
