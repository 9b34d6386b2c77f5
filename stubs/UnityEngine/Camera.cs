// Unity engine stand-in (not Unity): camera and its projections.
// The camera looks along its transform.forward (scale ignored). Screen points are pixels from
// the bottom-left of the host's screen (Screen.width x Screen.height), their z the distance
// along the view; viewport points are 0..1 across the camera's rect.
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        float m_Aspect = -1f;   // < 0: follows the pixel rect

        public Camera() { }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                GameObject[] gos = GameObject.FindGameObjectsWithTag("MainCamera");
                if (gos == null) return null;
                foreach (GameObject go in gos)
                {
                    if (go == null) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        public float fov { get { return fieldOfView; } set { fieldOfView = value; } }

        public float aspect
        {
            get
            {
                if (m_Aspect > 0f) return m_Aspect;
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set { m_Aspect = value; }
        }

        public Rect pixelRect
        {
            get
            {
                float w = Screen.width, h = Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
            set
            {
                float w = Screen.width, h = Screen.height;
                rect = new Rect(w > 0f ? value.x / w : 0f, h > 0f ? value.y / h : 0f,
                                w > 0f ? value.width / w : 0f, h > 0f ? value.height / h : 0f);
            }
        }

        // Settings, transform pose and layer of the other camera.
        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            depth = other.depth;
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            rect = other.rect;
            m_Aspect = other.m_Aspect;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        // --- Projection ----------------------------------------------------------------------------

        float TanHalfFov { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        // Camera-space point (x right, y up, z forward) -> viewport (z kept).
        Vector3 CameraToViewport(Vector3 c)
        {
            float a = aspect;
            float hx, hy;
            if (orthographic) { hy = orthographicSize; hx = hy * a; }
            else
            {
                float z = Mathf.Abs(c.z) > 1e-7f ? c.z : 1e-7f;
                hy = TanHalfFov * z; hx = hy * a;
            }
            return new Vector3(0.5f + 0.5f * (hx != 0f ? c.x / hx : 0f), 0.5f + 0.5f * (hy != 0f ? c.y / hy : 0f), c.z);
        }

        // Viewport point (z = distance along the view) -> camera space.
        Vector3 ViewportToCamera(Vector3 v)
        {
            float a = aspect;
            float hy = orthographic ? orthographicSize : TanHalfFov * v.z;
            return new Vector3((2f * v.x - 1f) * hy * a, (2f * v.y - 1f) * hy, v.z);
        }

        Vector3 WorldToCamera(Vector3 p) { return Quaternion.Inverse(transform.rotation) * (p - transform.position); }
        Vector3 CameraToWorld(Vector3 c) { return transform.position + transform.rotation * c; }

        public Vector3 WorldToViewportPoint(Vector3 position) { return CameraToViewport(WorldToCamera(position)); }
        public Vector3 ViewportToWorldPoint(Vector3 position) { return CameraToWorld(ViewportToCamera(position)); }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f,
                               p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        // A ray from the near plane through the viewport point.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 v = new Vector3(position.x, position.y, nearClipPlane);
            Vector3 origin = ViewportToWorldPoint(v);
            Vector3 dir = orthographic ? transform.forward : origin - transform.position;
            if (dir.sqrMagnitude < 1e-12f) dir = transform.forward;
            return new Ray(origin, dir);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }
}
