// Stand-in for UnityEngine's Camera (engine, not rebuilt): keeps its settings; rays and screen points are computed plainly from its transform and Screen's size.
using System;
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Texture targetTexture { get; set; }
        public int pixelWidth => targetTexture ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

        float TanHalf => (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
        public Ray ViewportPointToRay(Vector3 p)
        {
            float x = p.x * 2f - 1f, y = p.y * 2f - 1f;
            Transform t = transform;
            Vector3 dir = t.forward + t.right * (x * TanHalf * aspect) + t.up * (y * TanHalf);
            // The ray starts at the camera's position here, whereas Unity starts it on the near
            // clip plane; p.z plays no part.
            return new Ray(t.position, dir.normalized);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z));
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Transform t = transform;
            Vector3 d = w - t.position;
            float x = Vector3.Dot(d, t.right), y = Vector3.Dot(d, t.up), z = Vector3.Dot(d, t.forward);
            if (Math.Abs(z) < 1e-6f) z = 1e-6f;
            return new Vector3(x / (z * TanHalf * aspect) * 0.5f + 0.5f, y / (z * TanHalf) * 0.5f + 0.5f, z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 v = WorldToViewportPoint(w);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
    }
}
