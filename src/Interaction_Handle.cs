using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Picks which Interactable the player targets. It scans from the camera at refreshrate while the
/// player looks around normally, and follows the cursor ray every frame while the player is looking
/// around.
/// </summary>
public class Interaction_Handle : MonoBehaviour
{
    [Header("Interaction Settings")]

    [SerializeField]
    private Camera cam;							// Reference to the camera.

    [SerializeField]
    private Transform playerCamera;				// Reference to the player camera.

    [SerializeField]
    private float interactionRadius = 0.5f; 	// Radius of the interaction cast

    [SerializeField]
    public float interactionRange = 1.3f;   	// Length of the interaction cast

    [Tooltip("How often should be checked for Objects per second")]
    [SerializeField]
    private int refreshrate = 5;   				// Checks for objects per second

    [SerializeField]
    private LayerMask interactableLayer;		// Layer containing interactable objects.
    public Interactable currentInteractable;	// The currently focused interactable instance.

    private bool busy;            				// Tracks if the interaction system is busy.
    private bool lookAround;      				// Tracks if the player is looking around.

    /// <summary>
    /// Update is called once per frame. Checks for interactables and handles cursor selection.
    /// </summary>
    async void Update()
    {
        // Skip if the camera is not assigned.
        if (GameManager.instance.cam == null)
            return;

        // The camera is re-read every frame, so a camera swapped in through GameManager is picked
        // up without extra wiring.
        cam = GameManager.instance.cam;
        playerCamera = cam.transform;

        if (Interaction_System.instance.busy)
            return;

        if (lookAround)
        {
            HandleCursorSelection();
        }
        else if (!busy)
        {
            // Throttles scans to refreshrate per second. With the default 5, that is a 200 ms
            // delay. A refreshrate of 0 would throw a divide-by-zero.
            busy = true;

            CheckForInteractables();

            await Task.Delay(1000 / refreshrate);

            busy = false;
        }
    }

    /// <summary>
    /// Called when the "lookaround" input action is performed.
    /// Toggles cursor visibility and mouse lock state.
    /// </summary>
    /// <param name="context">The InputAction context.</param>
    public void OnLookAround(InputAction.CallbackContext context)
    {
        // Prevent interactions if the system is busy.
        if (Interaction_System.instance.busy)
            return;

        // The value is true only while the action is performed. Releasing the action calls this
        // again with performed false, which relocks the cursor.
        lookAround = context.performed;

        // Show cursor if looking around, hide otherwise.
        Cursor.visible = lookAround;
        Cursor.lockState = lookAround ? CursorLockMode.None : CursorLockMode.Locked;
    }

    /// <summary>
    /// Handles raycast-based interactable selection based on cursor position.
    /// </summary>
    private void HandleCursorSelection()
    {
        RaycastHit hit;
        Ray ray = cam.ScreenPointToRay(Mouse.current.position.ReadValue());

        // Perform a raycast from the cursor to detect objects.
        if (Physics.Raycast(ray, out hit, interactionRange + interactionRadius * 2, interactableLayer))
        {
            Interactable detectedInteractable = hit.collider.GetComponentInChildren<Interactable>();

            if (detectedInteractable != null)
            {
                // Deselect previous interactable if different.
                if (currentInteractable != detectedInteractable)
                {
                    if (currentInteractable != null)
                    {
                        currentInteractable.Select(false);
                    }

                    // Select the new interactable.
                    detectedInteractable.Select(true);
                    currentInteractable = detectedInteractable;
                }
            }
        }
        // Deselect if no object is detected.
        else if (currentInteractable != null)
        {
            currentInteractable.Select(false);
            currentInteractable = null;
        }
    }

    /// <summary>
    /// Detects interactable objects around the player using SphereCast and raycasting.
    /// Selects the closest valid interactable.
    /// </summary>
    private void CheckForInteractables()
    {
        // Projected center point of the sphere (in front of camera)
        Vector3 sphereCenter = playerCamera.position + playerCamera.forward * interactionRadius;

        // Create ray through the center of the sphere
        Ray centerRay = new Ray(sphereCenter, playerCamera.forward);

        // Perform SphereCast
        RaycastHit[] hits = Physics.SphereCastAll(
            centerRay,
            interactionRadius,
            interactionRange,
            interactableLayer
        );

        Interactable closestInteractable = null;

        // If a center hit exists, prefer it: the first hit along the view, in reach
        if (Physics.SphereCast(sphereCenter, interactionRadius, playerCamera.forward, out RaycastHit centerHit, interactionRange, interactableLayer))
        {
            Interactable centerInteractable = centerHit.collider.GetComponentInChildren<Interactable>();
            // Candidates whose parent is not visible are skipped. Parent must exist, or this
            // throws.
            if (centerInteractable != null && centerInteractable.transform.parent.gameObject.IsVisible())
            {
                closestInteractable = centerInteractable;
            }
        }

        // If nothing in the center, fallback to closest non-blocked hit
        if (closestInteractable == null && hits.Length > 0)
        {
            var sorted = hits
                .Select(hit => new
                {
                    hit,
                    interactable = hit.collider.GetComponentInChildren<Interactable>()
                })
                .Where(x => x.interactable != null)
                .OrderBy(x => x.hit.distance)
                .ToList();

            foreach (var x in sorted)
            {
                if (x.interactable.transform.parent.gameObject.IsVisible())
                {
                    closestInteractable = x.interactable;
                    break;
                }
            }
        }

        // Update interaction target if needed
        if (closestInteractable != currentInteractable)
        {
            if (currentInteractable != null)
            {
                currentInteractable.Select(false);
            }

            if (closestInteractable != null)
            {
                closestInteractable.Select(true);
            }

            currentInteractable = closestInteractable;
        }
    }
    
    /// <summary>
    /// Visualize raycasts and detected interactables in the editor.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (playerCamera == null) return;

        Gizmos.color = Color.green;

        // Calculate the start and end points of the capsule-like raycast
        Vector3 sphereCenter = playerCamera.position + playerCamera.forward * interactionRadius;
        Vector3 castEnd = sphereCenter + playerCamera.forward * interactionRange;

        DrawWireCapsule(sphereCenter, castEnd, interactionRadius);

        // Draw SphereCast endpoints
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(sphereCenter, interactionRadius);

        // Create a ray through the center of the sphere
        Ray centerRay = new Ray(sphereCenter, playerCamera.forward);

        // Perform a SphereCast
        RaycastHit[] hits = Physics.SphereCastAll(centerRay, interactionRadius, interactionRange, interactableLayer);

        // Draw detected interactables
        foreach (var hit in hits)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(hit.point, 0.2f);
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(hit.point + hit.normal * 0.2f, 0.1f);
        }
        // Also test a forward-only SphereCast from the projected center
        if (Physics.SphereCast(sphereCenter, interactionRadius, playerCamera.forward, out RaycastHit centerHit, interactionRange, interactableLayer))
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawSphere(centerHit.point, 0.25f);
        }
    }


    public void OnQuickInteract(InputAction.CallbackContext context)
    {
        if (GameManager.instance.locked)
            return;
        // Only the performed phase runs the quick interaction, once per press.
        if (!context.performed)
            return;

        if (currentInteractable == null || currentInteractable.quickInteract == null)
            return;

        var interaction = currentInteractable.quickInteract;

        // The quick interaction runs only when it is free of all three blocking flags.
        if (!interaction.state.HasFlag(Inter_State.hidden) &&
            !interaction.state.HasFlag(Inter_State.disabled) &&
            !interaction.state.HasFlag(Inter_State.locked))
        {
            // The values -1 and an empty string are passed, so listeners can tell a quick
            // interaction from a parameterised call.
            interaction.Execute(-1, -1f, "");
        }
    }


    // Draws a capsule-based gizmo for buildmode interaction raycasts
    private void DrawWireCapsule(Vector3 start, Vector3 end, float radius)
    {
        Vector3 direction = (end - start).normalized;
        float distance = Vector3.Distance(start, end);

        // Calculate rotation for the capsule direction
        Quaternion rotation = Quaternion.LookRotation(direction);
        Matrix4x4 oldMatrix = Gizmos.matrix;

        // The local matrix aligns the box with the cast direction. The end spheres are drawn after
        // the matrix is restored, because they are given in world positions.
        Gizmos.matrix = Matrix4x4.TRS(start, rotation, Vector3.one);

        // Draw the body between the sphere caps
        float cylinderHeight = Mathf.Max(0, distance - (radius * 2));
        if (cylinderHeight > 0)
        {
            Vector3 cubeCenter = Vector3.forward * ((cylinderHeight / 2) + radius);
            Gizmos.DrawWireCube(cubeCenter, new Vector3(radius * 2, radius * 2, cylinderHeight));
        }

        Gizmos.matrix = oldMatrix;
        Gizmos.DrawWireSphere(start, radius);
        Gizmos.DrawWireSphere(end, radius);
    }
}
