// Stand-in for Unity's UnityEngine.Camera: perspective projection from fieldOfView and screen size; Render clears the target (engine stand-in written for this project, not Unity's code).
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main => Engine.ActiveComponents<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        float TanHalfFov => MathF.Tan(fieldOfView * 0.5f * MathF.PI / 180f);

        // x, y in pixels from the bottom-left corner; z is the distance in front of the camera along its forward.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = TanHalfFov;
            float ndcX = v.x / (v.z * tan * aspect), ndcY = v.y / (v.z * tan);
            return new Vector3((ndcX + 1f) * 0.5f * pixelWidth, (ndcY + 1f) * 0.5f * pixelHeight, v.z);
        }

        // The ray from the camera through a screen pixel, starting on the near plane (z of the point is ignored).
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = TanHalfFov;
            float ndcX = pixelWidth > 0 ? position.x / pixelWidth * 2f - 1f : 0f;
            float ndcY = pixelHeight > 0 ? position.y / pixelHeight * 2f - 1f : 0f;
            var local = new Vector3(ndcX * tan * aspect, ndcY * tan, 1f);
            Quaternion rot = transform.rotation;
            return new Ray(transform.position + rot * (local * nearClipPlane), rot * local);
        }

        // No scene is drawn by the stand-in: rendering into a target texture fills it with the background colour.
        public void Render()
        {
            if (targetTexture != null) targetTexture.Clear(backgroundColor);
        }
    }
}
