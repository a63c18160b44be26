/*
 * Estimates how much of a target GameObject is visible, as the percentage of its mesh vertices
 * reached by an unblocked raycast, either from the camera or from a look point's position and
 * forward direction. The camera is taken from GameManager during Update once one exists. The
 * public methods either supply the default range and cone angle or pass custom ones. The boolean
 * forms compare the percentage against occlusionThreshold × 100. Both calculations transform
 * vertices to world space in a Burst job, filter them, then raycast to each one in a single batch.
 */
using System;
using UnityEngine;
using Unity.Collections;
using Unity.Burst;
using Unity.Jobs;
using Unity.Mathematics;

[RequireComponent(typeof(Interaction_Handle))]
public class VisibilityCheck : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance removes itself.
    /// </summary>
    public static VisibilityCheck Instance;

    [Header("Camera Settings")]
    [SerializeField]
    [Tooltip("Camera used for visibility checks")]
    private Camera mainCamera;

    /// <summary>
    /// Sets the ray length for camera checks, and both the default cone range and ray length for
    /// point checks.
    /// </summary>
    [SerializeField]
    [Tooltip("Maximum range for visibility calculations")]
    private float visibilityRange = 10f;
    /// <summary>
    /// Used as the minimum visible fraction: the boolean checks pass when the percentage is at
    /// least this × 100. For example, 0.5 needs 50% of the tested vertices hit.
    /// </summary>
    [SerializeField]
    [Range(0f, 1f)]
    [Tooltip("Maximum percentage of an object that can be occluded before it's considered invisible")]
    private float occlusionThreshold = 0.5f;
    /// <summary>
    /// Full cone width in degrees. The filter compares each vertex's angle with half of it, so 45
    /// accepts vertices within 22.5° of the look direction.
    /// </summary>
    [SerializeField]
    [Range(0f, 180f)]
    [Tooltip("Angle for visibility cone checks")]
    private float visibilityConeAngle = 45f;
    /// <summary>
    /// Rays hit only colliders on these layers, so the target itself must be on an included layer
    /// to count as visible.
    /// </summary>
    [SerializeField]
    private LayerMask occlusionLayerMask;
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    private void Update()
    {
        // Waits until GameManager has a camera. A camera assigned in the inspector is kept and
        // never replaced.
        if (GameManager.instance.cam == null) return;
        if(mainCamera == null)
        {
            mainCamera = GameManager.instance.cam;
        }
    }


    #region PublicMethods
    #region Visible
    public bool IsVisible(GameObject target)
    {
        // With no camera the percentage is 0, which passes only when the threshold is 0.
        return CalculateCameraVisibility(target) >= (occlusionThreshold * 100);
    }
    public bool IsVisibleFromPoint(GameObject target, GameObject lookPoint, float customRange)
    {
        return IsPercentageFromPoint(target, lookPoint, customRange, visibilityConeAngle) >= (occlusionThreshold * 100);
    }
    public bool IsVisibleFromPointCustomAngle(GameObject target, GameObject lookPoint, float customAngle)
    {
        return IsPercentageFromPoint(target, lookPoint, visibilityRange, customAngle) >= (occlusionThreshold * 100);
    }
    public bool IsVisibleFromPoint(GameObject target, GameObject lookPoint, float customRange, float customAngle)
    {
        return IsPercentageFromPoint(target, lookPoint, customRange, customAngle) >= (occlusionThreshold * 100);
    }

    #endregion

    #region InViewPercentage
    /// <summary>
    /// Returns a value from 0 to 100. A missing target, camera or mesh, or having no on-screen
    /// vertex, also gives 0.
    /// </summary>
    public float IsPercentage(GameObject target)
    {
        return CalculateCameraVisibility(target);
    }
    public float IsPercentageFromPoint(GameObject target, GameObject lookPoint)
    {
        return CalculateVisibility(target, lookPoint.transform.position, lookPoint.transform.forward, this.visibilityRange, this.visibilityConeAngle);
    }
    public float IsPercentageFromPoint(GameObject target, GameObject lookPoint, float customRange)
    {
        return CalculateVisibility(target, lookPoint.transform.position, lookPoint.transform.forward, customRange, this.visibilityConeAngle);
    }
    public float IsPercentageFromPointCustomAngle(GameObject target, GameObject lookPoint, float customAngle)
    {
        return CalculateVisibility(target,lookPoint.transform.position, lookPoint.transform.forward, this.visibilityRange, customAngle);
    }
    public float IsPercentageFromPoint(GameObject target, GameObject lookPoint, float customRange, float customAngle)
    {
        return CalculateVisibility(target, lookPoint.transform.position, lookPoint.transform.forward, customRange, customAngle);
    }
    #endregion
    #endregion

    #region MainCalculationFunction

    /// <summary>
    /// Camera form. A vertex counts only if it projects in front of the camera and inside the
    /// screen rectangle; no angle or range filter is applied before the raycasts.
    /// </summary>
    private float CalculateCameraVisibility(GameObject target)
    {
        if (target == null || mainCamera == null) return 0f;

        // Get all mesh filters
        MeshFilter[] meshFilters = target.GetComponentsInChildren<MeshFilter>();
        // GetComponentsInChildren searches the target and its active children; with no MeshFilter
        // found there is nothing to sample.
        if (meshFilters.Length == 0) return 0f;

        // Collect all world vertices
        NativeList<Vector3> allWorldVertices = new NativeList<Vector3>(Allocator.TempJob);
        foreach (MeshFilter meshFilter in meshFilters)
        {
            Mesh mesh = meshFilter.mesh;
            if (mesh == null) continue;

            // mesh.vertices returns a managed copy on each call, which is then copied again into a
            // native array for the job.
            NativeArray<Vector3> localVertices = new NativeArray<Vector3>(mesh.vertices, Allocator.TempJob);
            NativeArray<Vector3> transformedVertices = new NativeArray<Vector3>(localVertices.Length, Allocator.TempJob);

            // Each filter's own matrix is used, so child meshes land at their real world
            // positions.
            Matrix4x4 localToWorldMatrix = meshFilter.transform.localToWorldMatrix;

            var transformJob = new TransformVerticesJob
            {
                localToWorldMatrix = localToWorldMatrix,
                localVertices = localVertices,
                transformedVertices = transformedVertices
            };

            // Works in batches of 64 vertices. Complete blocks so the results are ready before
            // they are appended and the buffers are freed.
            JobHandle jobHandle = transformJob.Schedule(localVertices.Length, 64);
            jobHandle.Complete();

            allWorldVertices.AddRange(transformedVertices);

            localVertices.Dispose();
            transformedVertices.Dispose();
        }

        // Filter vertices visible on camera screen
        NativeList<Vector3> cameraFacingVertices = new NativeList<Vector3>(Allocator.TempJob);
        foreach (Vector3 vertex in allWorldVertices)
        {
            // WorldToScreenPoint gives pixel x and y, and z as depth along the view; z > 0 means
            // the point is in front of the camera.
            Vector3 screenPoint = mainCamera.WorldToScreenPoint(vertex);
            if (screenPoint.z > 0 && screenPoint.x >= 0 && screenPoint.x <= Screen.width &&
                screenPoint.y >= 0 && screenPoint.y <= Screen.height)
            {
                cameraFacingVertices.Add(vertex);
            }
        }

        // Handle empty case
        if (cameraFacingVertices.Length == 0)
        {
            // The early exit must free both lists here, because the ray buffers below are not
            // allocated yet.
            cameraFacingVertices.Dispose();
            allWorldVertices.Dispose();
            return 0f;
        }

        // Perform batched raycasting using ScheduleBatch
        NativeArray<RaycastCommand> commands = new NativeArray<RaycastCommand>(cameraFacingVertices.Length, Allocator.TempJob);
        NativeArray<RaycastHit> hits = new NativeArray<RaycastHit>(cameraFacingVertices.Length, Allocator.TempJob);

        // Populate raycast commands
        for (int i = 0; i < cameraFacingVertices.Length; i++)
        {
            // Each ray starts at the camera and points at the vertex, but runs the full
            // visibilityRange instead of stopping at the vertex.
            commands[i] = new RaycastCommand(
                from: mainCamera.transform.position,
                direction: (cameraFacingVertices[i] - mainCamera.transform.position).normalized,
                distance: visibilityRange,
                layerMask: occlusionLayerMask,
                maxHits: 1
            );
        }

        // Schedule batched raycast
        JobHandle handle = RaycastCommand.ScheduleBatch(commands, hits, 32);
        // ScheduleBatch runs 32 commands per job, and Complete blocks until every ray finishes so
        // the hits can be read on this thread.
        handle.Complete();

        // Analyze raycast results
        int totalRaycasts = cameraFacingVertices.Length;
        int visibleRaycasts = 0;

        for (int i = 0; i < hits.Length; i++)
        {
            // With maxHits 1, a ray counts only when its first hit is the target's own collider. A
            // hit on a child's collider, on another object, or on nothing does not count.
            if (hits[i].collider != null && hits[i].collider.gameObject == target)
            {
                visibleRaycasts++;
            }
        }

        // Cleanup
        cameraFacingVertices.Dispose();
        commands.Dispose();
        hits.Dispose();
        allWorldVertices.Dispose();

        // Calculate and return visibility percentage
        float visibility = (float)visibleRaycasts / totalRaycasts * 100f;
        // For example, 200 on-screen vertices with 50 rays hitting the target give 50 / 200 × 100
        // = 25.
        return visibility;
    }

    /// <summary>
    /// Point form. It follows the same pipeline as the camera check, but filters vertices by cone
    /// angle and distance from the origin instead of screen bounds, and its rays use the given
    /// range.
    /// </summary>
    private float CalculateVisibility(GameObject target, Vector3 origin, Vector3 direction, float range, float angle)
    {
        if (target == null) return 0f;

        // Get all mesh filters
        MeshFilter[] meshFilters = target.GetComponentsInChildren<MeshFilter>();
        if (meshFilters.Length == 0) return 0f;

        // Collect all world vertices
        NativeList<Vector3> allWorldVertices = new NativeList<Vector3>(Allocator.TempJob);
        foreach (MeshFilter meshFilter in meshFilters)
        {
            Mesh mesh = meshFilter.mesh;
            if (mesh == null) continue;

            NativeArray<Vector3> localVertices = new NativeArray<Vector3>(mesh.vertices, Allocator.TempJob);
            NativeArray<Vector3> transformedVertices = new NativeArray<Vector3>(localVertices.Length, Allocator.TempJob);

            Matrix4x4 localToWorldMatrix = meshFilter.transform.localToWorldMatrix;

            var transformJob = new TransformVerticesJob
            {
                localToWorldMatrix = localToWorldMatrix,
                localVertices = localVertices,
                transformedVertices = transformedVertices
            };

            JobHandle jobHandle = transformJob.Schedule(localVertices.Length, 64);
            jobHandle.Complete();

            allWorldVertices.AddRange(transformedVertices);

            localVertices.Dispose();
            transformedVertices.Dispose();
        }

        // Filter vertices within cone angle and range
        NativeList<Vector3> conedVertices = new NativeList<Vector3>(Allocator.TempJob);
        foreach (Vector3 vertex in allWorldVertices)
        {
            Vector3 toVertex = (vertex - origin).normalized;
            float angleToVertex = Vector3.Angle(direction, toVertex);
            float distanceToVertex = Vector3.Distance(origin, vertex);

            // For example, an angle of 90 and a range of 10 keep a vertex that is 40° off the
            // direction and 8 units away, but drop one that is 50° off or 12 units away.
            if (angleToVertex <= (angle / 2) && distanceToVertex <= range)
            {
                conedVertices.Add(vertex);
            }
        }

        // Handle empty case
        if (conedVertices.Length == 0)
        {
            conedVertices.Dispose();
            allWorldVertices.Dispose();
            return 0f;
        }

        // Perform batched raycasting using ScheduleBatch
        NativeArray<RaycastCommand> commands = new NativeArray<RaycastCommand>(conedVertices.Length, Allocator.TempJob);
        NativeArray<RaycastHit> hits = new NativeArray<RaycastHit>(conedVertices.Length, Allocator.TempJob);

        // Populate raycast commands
        for (int i = 0; i < conedVertices.Length; i++)
        {
            // Rays start at the origin and are range long, so any collider on the included layers
            // that lies nearer than the vertex on that line blocks it.
            commands[i] = new RaycastCommand(
                from: origin,
                direction: (conedVertices[i] - origin).normalized,
                distance: range,
                layerMask: occlusionLayerMask,
                maxHits: 1
            );
        }

        // Schedule batched raycast
        JobHandle handle = RaycastCommand.ScheduleBatch(commands, hits, 32);
        handle.Complete();

        // Analyze raycast results
        int totalRaycasts = conedVertices.Length;
        int visibleRaycasts = 0;

        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider != null && hits[i].collider.gameObject == target)
            {
                visibleRaycasts++;
            }
        }

        // Cleanup
        conedVertices.Dispose();
        commands.Dispose();
        hits.Dispose();
        allWorldVertices.Dispose();

        // Calculate and return visibility percentage
        float visibility = (float)visibleRaycasts / totalRaycasts * 100f;
        return visibility;
    }
    #endregion

    #region BurstJobCalculations
    /// <summary>
    /// Burst-compiled parallel job. Each Execute transforms one vertex, with the index running over
    /// localVertices, so both arrays must have the same length.
    /// </summary>
    [BurstCompile]
    private struct TransformVerticesJob : IJobParallelFor
    {
        [ReadOnly] public Matrix4x4 localToWorldMatrix;
        [ReadOnly] public NativeArray<Vector3> localVertices;
        [WriteOnly] public NativeArray<Vector3> transformedVertices;

        public void Execute(int index)
        {
            // Transform local vertex to world space
            transformedVertices[index] = localToWorldMatrix.MultiplyPoint3x4(localVertices[index]);
        }
    }
    #endregion

}
