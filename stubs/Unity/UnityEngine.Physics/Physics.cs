// Stand-in for Unity's Physics queries and trigger messages over box colliders, RaycastHit, RaycastCommand and LayerMask (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Jobs;

namespace UnityEngine;

public static class Physics
{
    // The default mask skips layer 2, "Ignore Raycast".
    public const int DefaultRaycastLayers = ~(1 << 2), AllLayers = ~0;

    // Enabled colliders with a shape on live, active, non-dormant objects, with their world boxes.
    internal static List<(Collider collider, Obb box)> Colliders(int layerMask = AllLayers)
    {
        var list = new List<(Collider, Obb)>();
        foreach (var c in Engine.ActiveComponents<Collider>())
            if (c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && c.Box is Obb box) list.Add((c, box));
        return list;
    }

    // Hits along a ray, nearest first.
    internal static List<RaycastHit> RaycastAll(IEnumerable<(Collider collider, Obb box)> colliders, Vector3 origin, Vector3 direction, float maxDistance)
    {
        V3 dir = ((V3)direction).Normalized;
        var hits = new List<RaycastHit>();
        foreach (var (c, box) in colliders)
            if (box.Raycast(origin, dir, maxDistance, out double t, out V3 n)) hits.Add(new(c, (V3)origin + dir * t, n, t));
        return hits.OrderBy(h => h.distance).ToList();
    }

    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
    {
        hitInfo = RaycastAll(Colliders(layerMask), origin, direction, maxDistance).FirstOrDefault();
        return hitInfo.collider != null;
    }

    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        => Raycast(origin, direction, out _, maxDistance, layerMask);

    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

    // The sphere is taken as the ray against each box grown by the radius. Shapes that overlap the sphere at the start
    // are skipped, except by SphereCastAll, which reports them as Unity does: distance 0, point zero.
    static List<RaycastHit> SphereHits(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, bool withStart)
    {
        V3 dir = ((V3)direction).Normalized, o = origin;
        var hits = new List<RaycastHit>();
        if (dir.Length == 0) return hits;
        foreach (var (c, box) in Colliders(layerMask))
        {
            Obb grown = box.Grown(radius);
            if (grown.Inside(o)) { if (withStart) hits.Add(new(c, default, -dir, 0)); }
            else if (grown.Raycast(o, dir, maxDistance, out double t, out V3 n)) hits.Add(new(c, box.ClosestPoint(o + dir * t), n, t));
        }
        return hits;
    }

    public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
    {
        hitInfo = SphereHits(origin, radius, direction, maxDistance, layerMask, false).OrderBy(h => h.distance).FirstOrDefault();
        return hitInfo.collider != null;
    }

    public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        => SphereHits(ray.origin, radius, ray.direction, maxDistance, layerMask, true).ToArray();

    // The exact swept box against each box; an endless cast is swept over a long finite distance.
    public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
    {
        hitInfo = default;
        V3 dir = ((V3)direction).Normalized;
        double reach = float.IsPositiveInfinity(maxDistance) ? 1e6 : maxDistance, best = double.PositiveInfinity;
        var shape = new Obb(center, orientation, halfExtents);
        foreach (var (c, box) in Colliders(layerMask))
        {
            double t = Obb.Sweep(shape, dir * reach, box, out V3 n);
            if (t >= 0 && t * reach < best)
            {
                best = t * reach;
                hitInfo = new(c, box.ClosestPoint(shape.c + dir * best), n, best);
            }
        }
        return hitInfo.collider != null;
    }

    public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion? orientation = null, int layerMask = AllLayers)
    {
        var shape = new Obb(center, orientation ?? Quaternion.identity, halfExtents);
        return Colliders(layerMask).Where(p => Obb.Overlap(shape, p.box)).Select(p => p.collider).ToArray();
    }

    // Trigger messages (the player loop calls EngineStep after FixedUpdate). As in Unity, a pair needs a trigger and a
    // body (Rigidbody or CharacterController) on one side, colliders of one body never meet each other, and a collider
    // that was disabled, deactivated or destroyed while inside gets no exit message.
    static Dictionary<(int, int), (Collider a, Collider b)> touching = new();

    internal static void EngineStep()
    {
        var all = Colliders();
        var now = new Dictionary<(int, int), (Collider a, Collider b)>();
        for (int i = 0; i < all.Count; i++)
            for (int j = i + 1; j < all.Count; j++)
            {
                var ((a, boxA), (b, boxB)) = (all[i], all[j]);
                Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                if ((a.isTrigger || b.isTrigger) && (ra != null || rb != null || a is CharacterController || b is CharacterController)
                    && (ra == null || ra != rb) && Obb.Overlap(boxA, boxB))
                {
                    int ia = a.GetInstanceID(), ib = b.GetInstanceID();
                    now[ia < ib ? (ia, ib) : (ib, ia)] = (a, b);
                }
            }
        var before = touching;
        touching = now;
        foreach (var p in now)
            if (!before.ContainsKey(p.Key)) Notify(p.Value, "OnTriggerEnter");
        var live = all.Select(p => p.collider).ToHashSet();
        foreach (var p in before)
            if (!now.ContainsKey(p.Key) && live.Contains(p.Value.a) && live.Contains(p.Value.b)) Notify(p.Value, "OnTriggerExit");
    }

    static void Notify((Collider a, Collider b) pair, string message)
    {
        foreach (var (target, other) in new[] { pair, (pair.b, pair.a) })
            if (target != null)
                foreach (var mb in target.gameObject.GetComponents<MonoBehaviour>())
                    if (mb != null) Engine.Send(mb, message, other);
    }
}

public struct RaycastHit
{
    public Vector3 point, normal;
    public float distance;
    public Collider collider { get; private set; }
    public Transform transform => collider != null ? collider.transform : null;

    internal RaycastHit(Collider c, V3 point, V3 normal, double distance)
    {
        collider = c;
        this.point = point.ToVector3();
        this.normal = normal.ToVector3();
        this.distance = (float)distance;
    }
}

public struct RaycastCommand
{
    public Vector3 from, direction;
    public float distance;
    public int layerMask, maxHits;

    public RaycastCommand(Vector3 from, Vector3 direction, float distance = float.MaxValue, int layerMask = Physics.DefaultRaycastLayers, int maxHits = 1)
        => (this.from, this.direction, this.distance, this.layerMask, this.maxHits) = (from, direction, distance, layerMask, maxHits);

    // Runs at once. Command i writes its hits, nearest first, from results[i * maxHits]; unused slots get a hit without collider.
    public static JobHandle ScheduleBatch(NativeArray<RaycastCommand> commands, NativeArray<RaycastHit> results, int minCommandsPerJob)
    {
        var all = Physics.Colliders();
        for (int i = 0; i < commands.Length; i++)
        {
            RaycastCommand cmd = commands[i];
            int stride = Math.Max(cmd.maxHits, 1);
            var hits = Physics.RaycastAll(all.Where(p => (cmd.layerMask & 1 << p.collider.gameObject.layer) != 0), cmd.from, cmd.direction, cmd.distance);
            for (int k = 0; k < stride && i * stride + k < results.Length; k++)
                results[i * stride + k] = k < hits.Count ? hits[k] : default;
        }
        return default;
    }
}

[Serializable]
public struct LayerMask
{
    int m_Mask;

    public static implicit operator int(LayerMask mask) => mask.m_Mask;
    public static implicit operator LayerMask(int value) => new() { m_Mask = value };

    // The built-in layers; the others have no name here.
    public static int NameToLayer(string layerName)
        => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" }, layerName);
}
