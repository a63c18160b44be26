/*
 * Copies an inspector-set health and climb speed into a Base component during baking, and at
 * runtime keeps a static reference to the first instance that wakes.
 */
using Unity.Entities;
using UnityEngine;

public class BaseAuthoring : MonoBehaviour
{
    public int health;
    public float climbspeed;
    public static BaseAuthoring instance;

    private void Awake()
    {
        // A second instance destroys only this component and leaves its GameObject in place.
        if (instance == null)
            instance = this;
        else
            Destroy(this);
    }
    public class Baker : Baker<BaseAuthoring>
    {
        public override void Bake(BaseAuthoring authoring)
        {
            Entity entity = this.GetEntity(TransformUsageFlags.None);

            AddComponent(entity, new Base
            {
                health = authoring.health,
                climbSpeed = authoring.climbspeed
            });
        }
    }
}
