// Stand-in for Unity's Collider, BoxCollider, MeshCollider, Rigidbody and RigidbodyConstraints: colliders are world-space boxes for the queries, bodies are not simulated (engine stand-in written for this project, not Unity's code).
namespace UnityEngine;

public class Collider : Component
{
    public bool enabled = true, isTrigger;

    // The Rigidbody on this object or the nearest ancestor that has one.
    public Rigidbody attachedRigidbody
    {
        get
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.GetComponent<Rigidbody>() is Rigidbody rb && rb != null) return rb;
            return null;
        }
    }

    // The collider's shape as a world-space box, null when it has none.
    internal virtual Obb? Box => null;
}

public class BoxCollider : Collider
{
    public Vector3 center, size = Vector3.one;

    internal override Obb? Box => new Obb(transform.TransformPoint(center), transform.rotation, Vector3.Scale(size, transform.lossyScale) * 0.5f);
}

// Without a shape here: nothing gives one a mesh.
public class MeshCollider : Collider
{
    public bool convex;
}

// Marks a body for trigger messages.
public class Rigidbody : Component
{
    public bool isKinematic, useGravity = true;
    public RigidbodyConstraints constraints;
}

public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }
