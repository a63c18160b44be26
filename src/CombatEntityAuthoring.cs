/*
 * Turns a GameObject with a profile asset into a combat entity. In the editor, OnValidate finds
 * the Body and Head children and gives each a part authoring component that points back at this
 * object, so those parts later bake their own entities linked to this one. The baker reads the
 * profile and adds combat, weapon, tracking and Alive components to one dynamic entity.
 */
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;

public class CombatEntityAuthoring : MonoBehaviour
{
    [Header("Profil")]
    [SerializeField] private EntityProfile profile;
    
    [SerializeField] private GameObject Body;
    [SerializeField] private GameObject Head;

    /// <summary>
    /// Runs on every inspector change, but it adds part components only when they are missing, so
    /// repeated validation does not stack duplicates.
    /// </summary>
    private void OnValidate()
    {
        if(Body == null)
        {
            // Looks the child up by name; if no child is named Body, the field stays null and no
            // body part is set up.
            Body = gameObject.FindInChildrenByName("Body");
        }

        if (Body != null && Body.GetComponent<EntityBodyAuthoring>() == null)
        {
            var bodyAuthoring = Body.AddComponent<EntityBodyAuthoring>();
            bodyAuthoring.SetParent(gameObject);
        }

        if (Head == null)
        {
            Head = gameObject.FindInChildrenByName("Head");
        }

        if (Head != null && Head.GetComponent<EntityHeadAuthoring>() == null)
        {
            var headAuthoring = Head.AddComponent<EntityHeadAuthoring>();
            headAuthoring.SetParent(gameObject);
        }
    }

    public class Baker : Baker<CombatEntityAuthoring>
    {
        public override void Bake(CombatEntityAuthoring authoring)
        {
            Entity entity = GetEntity(TransformUsageFlags.Dynamic);

            var profile = authoring.profile;

            AddComponent(entity, new CombatEntity
            {
                score = profile.score,
                stats = profile.stats,
                type = (int)profile.type,
                resistance = profile.resistance,
                rotationSpeed = profile.rotationSpeed,
                position = authoring.transform.position,
                bodyRotation = authoring.transform.rotation,
                headRotation = quaternion.identity,
                destroyOnAttack = profile.destroyOnAttack,
                explodeOnDestroy = profile.explodeOnDestroy,
            });


            // The magazine starts full with no reload running. For example, a magSize of 30 bakes
            // with mag 30.
            AddComponent(entity, new EntityWeapon
            {
                type = profile.weapon.type,
                damage = profile.weapon.damage,
                fireRate = profile.weapon.fireRate,
                accuracy = profile.weapon.accuracy,
                threshold = profile.weapon.threshold,
                magSize = profile.weapon.magSize,
                mag = profile.weapon.magSize,
                reloadTime = profile.weapon.reloadTime,
                reloading = 0,
                ammo = profile.weapon.ammo
            });

            // Tracking starts with no target and a zero last-retarget time, while the cooldown and
            // forced-retarget chance come from the profile.
            AddComponent(entity, new EntityTracking
            {
                target = Entity.Null,
                distance = 0,
                targetPosition = float3.zero,
                retargetCooldown = profile.retargetCooldown,
                lastRetargetTime = 0,
                ForceRetargetChance = profile.forceRetargetChance
            });

            AddComponent(entity, new Alive
            {
                
            });
        }
    }
}
