/*
 * Each frame this system copies the box volumes of obstacles, grounds, climb zones and enemies
 * into temporary arrays. It then chains five parallel jobs: tracked units turn their body and head
 * toward a target, and enemies step on XZ, slide off boxes, climb or fall, and land. Head and body
 * part entities then copy rotations from their parent CombatEntity, and entities that fell below a
 * height border get Alive removal queued. Each job waits on the previous one, so the part jobs
 * read rotations written earlier in the same frame. The snapshot arrays are freed only after the
 * last job completes.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;

[UpdateInGroup(typeof(SimulationSystemGroup))]
public partial struct EntityMoverSystem : ISystem
{
    /// <summary>
    /// Refreshed at the start of every update; the head and body jobs read parent rotations through
    /// it.
    /// </summary>
    private ComponentLookup<CombatEntity> _combatLookup;
    private ComponentLookup<Alive> _aliveLookup;
    /// <summary>
    /// Matches entities carrying both a Box and an Obstacle tag; their boxes are copied out each
    /// frame, not read live.
    /// </summary>
    private EntityQuery _obstacleQuery;
    private EntityQuery _groundQuery;
    private EntityQuery _climbQuery;
    /// <summary>
    /// Gathers each enemy's box, entity and transform in matching index order.
    /// </summary>
    private EntityQuery enemyQuery;


    #region === Solid penalty tuning ===
    // ---------------------------------------------
    // Tuning
    // ---------------------------------------------
    private const float SoftComfortScale = 2.2f;   // 1.6–2.6 typical
    private const float SoftWeight = 0.5f;   // 0.3–0.9 typical

    #endregion

    /// <summary>
    /// Builds the queries once; the snapshot arrays are rebuilt from them on every update.
    /// </summary>
    public void OnCreate(ref SystemState state)
    {
        _combatLookup = state.GetComponentLookup<CombatEntity>(isReadOnly: false);
        _aliveLookup = state.GetComponentLookup<Alive>(isReadOnly: true);

        _obstacleQuery = state.GetEntityQuery(
            ComponentType.ReadOnly<Box>(),
            ComponentType.ReadOnly<Obstacle>()
        );

        _groundQuery = state.GetEntityQuery(
            ComponentType.ReadOnly<Box>(),
            ComponentType.ReadOnly<Ground>()
        );
        
        _climbQuery = state.GetEntityQuery(
            ComponentType.ReadOnly<Box>(),
            ComponentType.ReadOnly<Climb>()
        );

        enemyQuery = state.GetEntityQuery(
               ComponentType.ReadOnly<Box>(),
               ComponentType.ReadOnly<Enemy>(),
               ComponentType.ReadOnly<LocalTransform>()
        );

        // OnUpdate reads both singletons with GetSingleton, which would throw if either were
        // missing, so the system stays idle until both exist.
        state.RequireForUpdate<GravitySettings>();
        state.RequireForUpdate<EndSimulationEntityCommandBufferSystem.Singleton>();
    }

    public void OnUpdate(ref SystemState state)
    {
        float dt = state.WorldUnmanaged.Time.DeltaTime;
        // Lookups must be refreshed each frame before being handed to jobs, or they may refer to
        // stale chunk data after structural changes.
        _combatLookup.Update(ref state);
        _aliveLookup.Update(ref state);

        // Copies are taken on the main thread, so the move job collides against positions as they
        // were when this update began.
        var obstacles = _obstacleQuery.ToComponentDataArray<Box>(Allocator.TempJob);
        var grounds = _groundQuery.ToComponentDataArray<Box>(Allocator.TempJob);
        var climbs = _climbQuery.ToComponentDataArray<Box>(Allocator.TempJob);

        var gravity = SystemAPI.GetSingleton<GravitySettings>();

        var enemyBoxes = enemyQuery.ToComponentDataArray<Box>(Allocator.TempJob);
        var enemyEntities = enemyQuery.ToEntityArray(Allocator.TempJob);
        var enemyLTs = enemyQuery.ToComponentDataArray<LocalTransform>(Allocator.TempJob);

        // Chains onto incoming work so earlier writers of LocalTransform and CombatEntity finish
        // first.
        var handle1 = new UnitRotationJob
        {
            DeltaTime = dt,
            AliveLookup = _aliveLookup
        }.ScheduleParallel(state.Dependency);

        // Enemy: move on XZ + blocked -> climb -> gravity + climb resolve
        var handle2 = new EnemyMoveClimbWhenBlockedJob
        {
            DeltaTime = dt,

            Obstacles = obstacles,
            Grounds = grounds,
            Climbs = climbs,

            Acceleration = gravity.acceleration,
            MaxFallSpeed = gravity.maxFallSpeed,
            FootOffset = gravity.footOffset,

            Skin = 0.02f,
            EngageXZBias = 0.06f,

            EnemyBoxes = enemyBoxes,
            EnemyEntities = enemyEntities,
            EnemyLTs = enemyLTs,

            SoftComfortScale = SoftComfortScale,
            SoftWeight = SoftWeight,

        }.ScheduleParallel(handle1);

        // Runs after movement so the parts copy the rotations both earlier jobs just wrote.
        var handle3 = new EntityHeadRotationJob
        {
            CombatLookup = _combatLookup,
        }.ScheduleParallel(handle2);

        var handle4 = new EntityBodyRotationJob
        {
            CombatLookup = _combatLookup,
        }.ScheduleParallel(handle3);

        var ecb =
            SystemAPI.GetSingleton<EndSimulationEntityCommandBufferSystem.Singleton>()
            .CreateCommandBuffer(state.WorldUnmanaged)
            .AsParallelWriter();

        // Runs last; removal only happens when the end-of-simulation buffer plays back, so Alive
        // stays on the entity for the rest of this frame.
        var handle5 = new AliveBoundaryJob
        {
            DownBorder = gravity.downBorder,
            ECB = ecb,
        }.ScheduleParallel(handle4);

        state.Dependency = handle5;

        // Disposal is scheduled against the final handle, so the arrays live until every job
        // reading them is done.
        obstacles.Dispose(state.Dependency);
        grounds.Dispose(state.Dependency);
        climbs.Dispose(state.Dependency);
        enemyBoxes.Dispose(state.Dependency);
        enemyEntities.Dispose(state.Dependency);
        enemyLTs.Dispose(state.Dependency);
    }

    [BurstCompile]
    [WithAll(typeof(Unit))]
    [WithAll(typeof(Alive))]
    private partial struct UnitRotationJob : IJobEntity
    {
        [ReadOnly] public float DeltaTime;
        [ReadOnly] public ComponentLookup<Alive> AliveLookup;

        /// <summary>
        /// Skips units with no target or whose target lacks Alive, leaving their rotations and
        /// alignment unchanged.
        /// </summary>
        void Execute(ref LocalTransform transform, ref CombatEntity entity, in EntityTracking tracking)
        {
            if (tracking.target == Entity.Null || !AliveLookup.HasComponent(tracking.target))
                return;


            float3 dir = tracking.targetPosition - transform.Position;

            entity.position = transform.Position;
            entity.rotation = transform.Rotation;


            // Uses the body rotation from before this frame's turn, so head pitch is aimed
            // relative to last frame's body.
            float3 headFromBodyDir = math.rotate(math.inverse(entity.bodyRotation), dir);
            entity.bodyRotation = RotationMath.SmoothHorizontalRotateTo(entity.bodyRotation, dir, DeltaTime, entity.rotationSpeed);
            entity.headRotation = RotationMath.SmoothVerticalRotateTo(entity.headRotation, headFromBodyDir, DeltaTime, entity.rotationSpeed);

            // World forward of the head is the body rotation followed by the head rotation.
            float3 headDir = math.forward(math.mul(entity.bodyRotation, entity.headRotation));

            // If the target sits exactly at the unit, this is zero, so the dot is 0 and alignment
            // becomes 0.5.
            float3 forwardToTarget = math.normalizesafe(dir, float3.zero);
            float fdt = math.dot(headDir, forwardToTarget);
            // Maps the dot from -1..1 onto 0..1: facing the target gives 1, sideways 0.5, directly
            // away 0.
            entity.alignment = math.clamp((fdt + 1f) * 0.5f, 0f, 1f);
        }
    }

    [BurstCompile]
    [WithAll(typeof(Enemy))]
    [WithAll(typeof(Alive))]
    private partial struct EnemyMoveClimbWhenBlockedJob : IJobEntity
    {
        [ReadOnly] public float DeltaTime;
        [ReadOnly, NativeDisableParallelForRestriction] public NativeArray<Box> Obstacles;
        [ReadOnly, NativeDisableParallelForRestriction] public NativeArray<Box> Grounds;

        // Climb volumes trigger (local XZ proximity, NOT wall/line hit)
        [ReadOnly, NativeDisableParallelForRestriction] public NativeArray<Box> Climbs;

        [ReadOnly] public float Acceleration;
        [ReadOnly] public float MaxFallSpeed;
        [ReadOnly] public float FootOffset;
        [ReadOnly] public float Skin;
        // How close in local XZ counts as "touching" a Climb volume.
        [ReadOnly] public float EngageXZBias;

        [ReadOnly] public NativeArray<Box> EnemyBoxes;
        [ReadOnly] public NativeArray<Entity> EnemyEntities;
        [ReadOnly] public NativeArray<LocalTransform> EnemyLTs;
        public float SoftComfortScale;
        public float SoftWeight;
        /// <summary>
        /// With no target, dir is zero, so the enemy does not move sideways but gravity and landing
        /// still apply.
        /// </summary>
        void Execute(
            ref LocalTransform transform,
            ref CombatEntity entity,
            in EntityTracking tracking)
        {
            // ---- Move on XZ (always), resolve penetration immediately ----
            float3 pos = transform.Position;

            float3 dir = (tracking.target == Entity.Null)
                ? float3.zero
                : math.normalizesafe(tracking.targetPosition - pos, float3.zero);

            float speed = entity.stats.speed;
            // dir is normalized in 3D and Y is then dropped, so a target above slows horizontal
            // motion; dir (0.6, 0.8, 0) moves at 0.6 of speed.
            float3 desiredXZ = new float3(dir.x * speed * DeltaTime, 0f, dir.z * speed * DeltaTime);

            float3 probe = pos + desiredXZ;

            bool blocked = false;
            // Grounds are resolved before obstacles; blocked is true if either pass pushed or
            // touched the probe.
            blocked |= ResolveXZAgainst(ref probe, Grounds);
            blocked |= ResolveXZAgainst(ref probe, Obstacles);

            // ---- Climb forced when blocked AND inside Climb volume (local XZ proximity) ----
            bool engagedClimb = false;
            float3 climbDir = default;

            if (blocked)
            {
                // The first climb box whose local XZ footprint, widened by EngageXZBias, holds the
                // probe wins; height is not checked.
                for (int i = 0; i < Climbs.Length; i++)
                {
                    Box c = Climbs[i];
                    float3 lp = math.rotate(c.inverseRotation, probe - c.position);

                    bool xzClose =
                        math.abs(lp.x) <= (c.halfExtents.x + EngageXZBias) &&
                        math.abs(lp.z) <= (c.halfExtents.z + EngageXZBias);

                    if (xzClose)
                    {
                        engagedClimb = true;
                        climbDir = math.normalizesafe(c.direction, float3.zero);
                        break;
                    }
                }
            }

            // ---- Vertical: either climb OR gravity ----
            float vy = entity.velocityY;

            // Gravity always applies first, then the fall speed is clamped to -|MaxFallSpeed|.
            vy -= Acceleration * DeltaTime;
            vy = math.max(vy, -math.abs(MaxFallSpeed));

            if (engagedClimb && blocked)
            {
                // Climbing only raises vy to at least climbSpeed: vy -3 with climbSpeed 2 becomes
                // 2, while a faster upward vy is kept.
                vy = math.max(vy, entity.stats.climbSpeed);
            }

            // Commit vertical step
            float3 nextPos = probe;
            // Vertical motion is applied after horizontal resolution, so the climb lifts the
            // already slid probe.
            nextPos.y += vy * DeltaTime;

            // Resolve vertical penetration
            ResolveYAgainst(ref nextPos, ref vy, Grounds);
            // Grounds are resolved before obstacles, matching the XZ order.
            ResolveYAgainst(ref nextPos, ref vy, Obstacles);

            if (engagedClimb && blocked)
            {
                transform.Rotation = SmoothLookNoRoll(transform.Rotation, climbDir, DeltaTime, entity.rotationSpeed);
            }
            else
            {
                // When the target direction has almost no horizontal length (squared 1e-6 or
                // less), the current forward is kept as the goal so the turn stays defined.
                float3 desiredPlanar = math.lengthsq(new float3(dir.x, 0, dir.z)) > 1e-6f ? new float3(dir.x, 0f, dir.z) : math.forward(transform.Rotation);
                transform.Rotation = RotationMath.SmoothHorizontalRotateTo(
                    transform.Rotation,
                    desiredPlanar,
                    DeltaTime,
                    entity.rotationSpeed);
            }

            // ---- Commit transform + entity data ----
            transform.Position = nextPos;

            entity.velocityY = vy;
            // The entity itself turns, so its rotation and body rotation are the same and a body
            // part keeps no turn of its own.
            entity.rotation = transform.Rotation;
            entity.bodyRotation = transform.Rotation;
            entity.position = nextPos;

            // Alignment compares flat facing with the flat target direction; with no target the
            // second vector is zero, giving 0.5.
            float3 facing = math.normalizesafe(new float3(math.forward(entity.bodyRotation).x, 0f, math.forward(entity.bodyRotation).z), float3.zero);
            float3 desiredToTarget = math.normalizesafe(new float3(dir.x, 0f, dir.z), float3.zero);
            float fdt = math.dot(facing, desiredToTarget);
            entity.alignment = math.clamp((fdt + 1f) * 0.5f, 0f, 1f);
        }

        /// <summary>
        /// Builds a look rotation with world up as the up reference. When forward is within |dot|
        /// 0.99 of vertical it uses the current forward instead, because the look basis needs
        /// non-parallel axes.
        /// </summary>
        private static quaternion SmoothLookNoRoll(
            quaternion current,
            float3 forward,
            float dt,
            float rotSpeed)
        {
            float3 f = math.normalizesafe(forward, math.forward(current));
            float3 upRef = math.up();

            if (math.abs(math.dot(f, upRef)) > 0.99f)
                upRef = math.normalizesafe(math.forward(current), new float3(0, 0, 1));

            quaternion target = quaternion.LookRotationSafe(f, upRef);

            // Slerp fraction is rotSpeed times dt clamped to 0..1; rotSpeed 5 at dt 0.02 closes
            // 10% of the gap each frame.
            float t = math.saturate(rotSpeed * dt);
            return math.slerp(current, target, t);
        }

        // --- XZ slide against Ground/Obstacle ---
        private bool ResolveXZAgainst(
            ref float3 worldPos,
            NativeArray<Box> boxes)
        {
            bool hit = false;

            // Up to three passes, since pushing out of one box can push into another; stops early
            // once a pass moves nothing.
            for (int iter = 0; iter < 3; iter++)
            {
                bool any = false;

                for (int i = 0; i < boxes.Length; i++)
                {
                    Box box = boxes[i];

                    // Testing in the box's local frame handles rotated boxes as if they were axis
                    // aligned.
                    float3 lp = math.rotate(box.inverseRotation, worldPos - box.position);

                    // A point within Skin outside a face still counts as inside. It is re-pushed
                    // to the same place and reported as a hit, so blocked stays true while an
                    // enemy presses against a wall.
                    bool inside =
                        math.abs(lp.x) <= (box.halfExtents.x + Skin) &&
                        math.abs(lp.y) <= (box.halfExtents.y + Skin) &&
                        math.abs(lp.z) <= (box.halfExtents.z + Skin);

                    if (!inside)
                        continue;

                    float penX = box.halfExtents.x - math.abs(lp.x);
                    float penZ = box.halfExtents.z - math.abs(lp.z);

                    if (penX < -Skin || penZ < -Skin)
                        continue;

                    // Pushes out along the axis of least penetration to the face plus Skin; half
                    // extents 1 with lp (0.9, 0, 0.2) give penX 0.1 and penZ 0.8, so x becomes
                    // 1.02 with Skin 0.02.
                    if (penX <= penZ)
                    {
                        float s = math.sign(lp.x);
                        // At the exact center the sign is 0, so the point is pushed toward the
                        // positive face.
                        if (s == 0f) s = 1f;
                        lp.x = s * (box.halfExtents.x + Skin);
                    }
                    else
                    {
                        float s = math.sign(lp.z);
                        if (s == 0f) s = 1f;
                        lp.z = s * (box.halfExtents.z + Skin);
                    }

                    // Returns the corrected point to world space with the box's forward rotation.
                    worldPos = math.mul(box.rotation, lp) + box.position;

                    any = true;
                    hit = true;
                }

                if (!any)
                    break;
            }

            return hit;
        }


        // --- Y resolve vs Ground/Obstacle ---
        private void ResolveYAgainst(
            ref float3 worldPos,
            ref float vy,
            NativeArray<Box> boxes)
        {
            // Same three-pass scheme as the XZ resolver; it changes both position and vertical
            // speed.
            for (int iter = 0; iter < 3; iter++)
            {
                bool any = false;

                for (int i = 0; i < boxes.Length; i++)
                {
                    Box box = boxes[i];

                    float3 lp = math.rotate(box.inverseRotation, worldPos - box.position);

                    // The box test uses the foot point, FootOffset below the position along the
                    // box's local Y.
                    float footLocalY = lp.y - FootOffset;

                    bool insideXZ =
                        math.abs(lp.x) <= (box.halfExtents.x + Skin) &&
                        math.abs(footLocalY) <= (box.halfExtents.y + Skin) &&
                        math.abs(lp.z) <= (box.halfExtents.z + Skin);

                    if (!insideXZ)
                        continue;

                    float penY = box.halfExtents.y - math.abs(footLocalY);
                    if (penY < -Skin)
                        continue;

                    // The sign of the foot's local height picks the top or the bottom face to snap
                    // to.
                    float s = math.sign(footLocalY);
                    if (s == 0f) s = 1f;

                    // With half height 0.5, Skin 0.02, FootOffset 1 and lp.y 1.4, the foot at 0.4
                    // snaps to 0.52, so lp.y becomes 1.52.
                    float targetLocalFootY = s * (box.halfExtents.y + Skin);
                    lp.y = targetLocalFootY + FootOffset;

                    // Landing on a top face cancels downward speed; striking an underside leaves
                    // vy as it was.
                    if (s > 0f && vy < 0f) vy = 0f;

                    worldPos = math.mul(box.rotation, lp) + box.position;

                    any = true;
                }

                if (!any) return;
            }
        }
        /// <summary>
        /// Treats both boxes as axis aligned in world XZ, ignoring rotation; edges that exactly
        /// touch count as overlap.
        /// </summary>
        internal static bool OverlapsXZ(
            float3 cA, float3 eA,
            float3 cB, float3 eB)
        {
            float2 d = math.abs(cA.xz - cB.xz);
            float2 sumHalf = eA.xz + eB.xz;
            return d.x <= sumHalf.x && d.y <= sumHalf.y;  // XZ AABB overlap
        }
    }

    [BurstCompile]
    private partial struct EntityHeadRotationJob : IJobEntity
    {
        [ReadOnly] public ComponentLookup<CombatEntity> CombatLookup;

        /// <summary>
        /// Copies the parent's head rotation into this part's local rotation; parts whose parent
        /// lacks CombatEntity are left alone.
        /// </summary>
        void Execute(ref LocalTransform transform, in EntityHead head)
        {
            if (!CombatLookup.HasComponent(head.Parent))
                return;

            var parent = CombatLookup[head.Parent];

            transform.Rotation = parent.headRotation;
        }
    }
    [BurstCompile]
    private partial struct EntityBodyRotationJob : IJobEntity
    {
        [ReadOnly] public ComponentLookup<CombatEntity> CombatLookup;

        /// <summary>
        /// A body on the parent entity itself gets the body rotation directly. Otherwise it gets
        /// the body rotation relative to the parent's rotation, which is identity for enemies
        /// because the move job sets both equal.
        /// </summary>
        void Execute(ref LocalTransform transform, in EntityBody body, in Entity entity)
        {
            if (!CombatLookup.HasComponent(body.Parent))
                return;

            var parent = CombatLookup[body.Parent];
            quaternion parentRot = math.normalize(parent.rotation);
            quaternion parentBodyRot = math.normalize(parent.bodyRotation);
            // Normalizing a zero quaternion yields non-finite values; such frames leave the
            // rotation untouched.
            if (!math.all(math.isfinite(parentRot.value)) || !math.all(math.isfinite(parentBodyRot.value))) return;

            transform.Rotation = entity == body.Parent ? parentBodyRot : math.mul(math.inverse(parentRot), parentBodyRot);
        }
    }

    [BurstCompile]
    [WithAll(typeof(Alive))]
    private partial struct AliveBoundaryJob : IJobEntity
    {
        [ReadOnly] public float DownBorder;
        public EntityCommandBuffer.ParallelWriter ECB;

        /// <summary>
        /// The entity index supplies the sort key, which fixes the playback order of commands
        /// written from parallel threads.
        /// </summary>
        void Execute(in LocalTransform transform, in Alive alive, in Entity entity, [EntityIndexInQuery] int sortKey)
        {
            if (transform.Position.y < DownBorder)
            {
                ECB.RemoveComponent<Alive>(sortKey, entity);
            }
        }
    }
}
