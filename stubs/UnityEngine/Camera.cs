// Stand-in for Unity's Camera: its view settings, the arithmetic between the world, the viewport
// and the screen (perspective or orthographic), and the OnPreRender message of each frame's
// rendering. It draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    [System.Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }

    public class Camera : Behaviour
    {
        internal float m_fieldOfView = 60f;
        internal float m_nearClipPlane = 0.3f;
        internal float m_farClipPlane = 1000f;
        internal bool m_orthographic;
        internal float m_orthographicSize = 5f;
        internal float m_depth;
        internal int m_cullingMask = -1;
        internal Color m_backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        internal Rect m_rect = new Rect(0f, 0f, 1f, 1f);
        internal RenderTexture m_targetTexture;
        internal DepthTextureMode m_depthTextureMode;

        public float fieldOfView { get { return m_fieldOfView; } set { m_fieldOfView = value; } }
        public float nearClipPlane { get { return m_nearClipPlane; } set { m_nearClipPlane = value; } }
        public float farClipPlane { get { return m_farClipPlane; } set { m_farClipPlane = value; } }
        public bool orthographic { get { return m_orthographic; } set { m_orthographic = value; } }
        public float orthographicSize { get { return m_orthographicSize; } set { m_orthographicSize = value; } }
        public float depth { get { return m_depth; } set { m_depth = value; } }
        public int cullingMask { get { return m_cullingMask; } set { m_cullingMask = value; } }
        public Color backgroundColor { get { return m_backgroundColor; } set { m_backgroundColor = value; } }
        public Rect rect { get { return m_rect; } set { m_rect = value; } }
        // The texture the camera renders into instead of the screen.
        public RenderTexture targetTexture { get { return m_targetTexture; } set { m_targetTexture = value; } }
        public DepthTextureMode depthTextureMode { get { return m_depthTextureMode; } set { m_depthTextureMode = value; } }
        public Rect pixelRect { get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } }
        /// <summary>
        /// A float here; Unity's pixelWidth and pixelHeight are ints.
        /// </summary>
        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }
        /// <summary>
        /// Read-only here and taken from pixelRect; Unity also lets a script set aspect.
        /// </summary>
        public float aspect { get { return pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; } }

        // The enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in allCameras)
                    if (c.CompareTag("MainCamera"))
                        return c;
                return null;
            }
        }
        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled)
                        list.Add(c);
                return list.ToArray();
            }
        }

        // A frame's rendering: each enabled camera, by depth, tells the scripts on its object that
        // it is about to render (OnPreRender). Nothing is drawn but what they blit to the screen.
        internal static void RenderAll()
        {
            Engine.s_screenBlits.Clear();
            var cameras = new List<Camera>(allCameras);
            cameras.Sort((a, b) => a.depth.CompareTo(b.depth));
            foreach (Camera c in cameras)
                foreach (MonoBehaviour mb in c.GetComponents<MonoBehaviour>())
                    if (!mb.m_destroyed && mb.m_awoken && mb.isActiveAndEnabled)
                        Messages.Send(mb, "OnPreRender", null, false);
        }

        // Camera space looks down +z here (Unity's view matrix flips it; the arithmetic is the same).
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position);
            Vector3 s = transform.lossyScale;
            p = Vector3.Scale(p, s);
            float halfH = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * p.z;
            float halfW = halfH * aspect;
            if (halfH == 0f)
                return new Vector3(0.5f, 0.5f, p.z);
            return new Vector3(0.5f + p.x / (2f * halfW), 0.5f + p.y / (2f * halfH), p.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfH = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * position.z;
            float halfW = halfH * aspect;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
            return new Ray(near, far - near);
        }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }
}
