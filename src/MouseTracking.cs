using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Singleton that keeps the last pointer position on screen and casts it into the world.
/// </summary>
public class MouseTracking : MonoBehaviour
{
    private Vector2 Position;
    private Vector3 WorldSpace;

    [SerializeField] private Camera cam;
    public static MouseTracking instance;

    private void Awake() {
        if (instance == null)
            instance = this;
        else
        {
            Debug.LogError("MouseTracking can only exist once, this will be destroyed \n" + this);
            Destroy(this);
        }
    }

    /// <summary>
    /// Falls back to the camera tagged MainCamera when none is assigned.
    /// </summary>
    private void Start() {
        if(cam == null){
            cam = Camera.main;
        }
    }

    public void OnPoint( InputAction.CallbackContext context ) {
        // Reads the callback's value, so any pointer bound to the action updates the position,
        // also where no mouse is connected.
        Position = context.ReadValue<Vector2>();
    }

    public Vector2 GetPosition() {
        return Position;
    }

    /// <summary>
    /// Returns false and Vector3.zero when the ray hits no collider.
    /// </summary>
    public bool GetWorldSpace(out Vector3 pos) {
        // The player's camera comes with the level, after Start, so it is taken from GameManager.
        if (cam == null) cam = GameManager.instance.cam;
        Ray ray = cam.ScreenPointToRay(Position);
        if (Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity )) {
            WorldSpace = hit.point;
            pos = WorldSpace;
            return true;
        }
        pos = Vector3.zero;
        return false;
    }
}
