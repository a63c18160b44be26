using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Singleton that records the inspected object, opens the inspection view and renders item icons with
/// its own camera.
/// </summary>
public class Inspector : MonoBehaviour
{
    /// <summary>
    /// The inspected object; name is null while nothing is inspected.
    /// </summary>
    public struct InspectedItem
    {
        public string name;
        public Transform transform;
    }

    public static Inspector Instance;

    [SerializeField] private bool windowed;
    [SerializeField] private Camera captureCamera;
    [SerializeField] private int iconSize = 128;
    [SerializeField] private float captureDistance = 2f;

    private InspectedItem item;

    private void Awake()
    {
        Instance = this;
    }

    public void Inspect(Transform target)
    {
        item = new InspectedItem { name = target.name, transform = target };
        UI_Inspector.instance.Inspect(windowed);
    }

    public InspectedItem GetItem() => item;

    public void Clear()
    {
        item = default;
    }

    /// <summary>
    /// Renders the object from in front with the capture camera into a RenderTexture and reads it into
    /// a new Texture2D.
    /// </summary>
    public async Task<Texture2D> CaptureIcon(GameObject target)
    {
        var renderTexture = new RenderTexture(iconSize, iconSize, 24);
        Transform cameraTransform = captureCamera.transform;
        cameraTransform.position = target.transform.position - Vector3.forward * captureDistance;
        cameraTransform.rotation = Quaternion.LookRotation(target.transform.position - cameraTransform.position);
        captureCamera.targetTexture = renderTexture;

        // Wait a frame so the object stands where it will be drawn.
        await Task.Yield();
        captureCamera.Render();

        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = renderTexture;
        var icon = new Texture2D(iconSize, iconSize);
        icon.ReadPixels(new Rect(0, 0, iconSize, iconSize), 0, 0);
        icon.Apply();
        RenderTexture.active = previous;

        captureCamera.targetTexture = null;
        renderTexture.Release();
        return icon;
    }
}
