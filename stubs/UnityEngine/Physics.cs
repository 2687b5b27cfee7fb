// Stand-in for Unity's colliders, Rigidbody, joints and the Physics queries: shapes with bounds in
// the world (a MeshCollider also its triangles), a body's state moved by PhysicsWorld each fixed
// step, and raycasts against the colliders' bounds (against the triangles of a mesh).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal bool m_enabled = true;
        internal bool m_isTrigger;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public bool isTrigger { get { return m_isTrigger; } set { m_isTrigger = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // Whether the collider takes part in the physics now.
        internal bool Live { get { return !m_destroyed && m_enabled && gameObject.activeInHierarchy && gameObject.InScene; } }

        // The distance along the ray to where it enters the shape, if it does within maxDistance.
        internal virtual bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
        {
            // Rays are tested against the collider's axis-aligned world bounds, so a sphere, a
            // capsule or a turned box is hit on the box around it, while Unity tests the shape
            // itself.
            hit = new RaycastHit();
            float distance;
            Vector3 normal;
            if (!RayBox(ray, bounds, out distance, out normal) || distance > maxDistance)
                return false;
            hit.m_point = ray.GetPoint(distance);
            hit.m_normal = normal;
            hit.m_distance = distance;
            hit.m_collider = this;
            return true;
        }

        // Slab test of a ray against an axis-aligned box.
        internal static bool RayBox(Ray ray, Bounds b, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = -ray.direction;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 min = b.min, max = b.max;
            for (int axis = 0; axis < 3; ++axis)
            {
                float o = ray.origin[axis], d = ray.direction[axis];
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < min[axis] || o > max[axis])
                        return false;
                    continue;
                }
                float t1 = (min[axis] - o) / d, t2 = (max[axis] - o) / d;
                if (t1 > t2)
                {
                    float t = t1; t1 = t2; t2 = t;
                }
                if (t1 > near)
                {
                    near = t1;
                    normal = Vector3.zero;
                    normal[axis] = d > 0f ? -1f : 1f;
                }
                far = Mathf.Min(far, t2);
                if (near > far || far < 0f)
                    return false;
            }
            // As in Unity, a ray that starts inside the shape does not hit it.
            if (near < 0f)
                return false;
            distance = near;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        internal Vector3 m_center;
        internal Vector3 m_size = Vector3.one;

        public Vector3 center { get { return m_center; } set { m_center = value; } }
        public Vector3 size { get { return m_size; } set { m_size = value; } }
        public override Bounds bounds
        {
            get
            {
                Bounds b = new Bounds(transform.TransformPoint(m_center), Vector3.zero);
                Vector3 e = m_size * 0.5f;
                for (int i = 0; i < 8; ++i)
                    b.Encapsulate(transform.TransformPoint(m_center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }
    }

    public class SphereCollider : Collider
    {
        internal Vector3 m_center;
        internal float m_radius = 0.5f;

        public Vector3 center { get { return m_center; } set { m_center = value; } }
        public float radius { get { return m_radius; } set { m_radius = value; } }
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = m_radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
                return new Bounds(transform.TransformPoint(m_center), Vector3.one * 2f * r);
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        internal Vector3 m_center;
        internal float m_radius = 0.5f;
        internal float m_height = 2f;
        internal int m_direction = 1;

        public Vector3 center { get { return m_center; } set { m_center = value; } }
        public float radius { get { return m_radius; } set { m_radius = value; } }
        public float height { get { return m_height; } set { m_height = value; } }
        public int direction { get { return m_direction; } set { m_direction = value; } }
        public override Bounds bounds
        {
            get
            {
                Vector3 size = Vector3.one * 2f * m_radius;
                size[m_direction] = Mathf.Max(m_height, 2f * m_radius);
                // The size is scaled per axis and never turned with the transform, so a rotated
                // capsule keeps bounds laid along the world axes, while Unity's collider bounds
                // follow the rotation.
                return new Bounds(transform.TransformPoint(m_center), Vector3.Scale(size, transform.lossyScale));
            }
        }
    }

    // A collider of a mesh's triangles: its bounds hold the mesh's vertices in the world, and rays
    // hit the triangles themselves, giving the texture coordinate of the hit.
    public class MeshCollider : Collider
    {
        internal Mesh m_sharedMesh;

        public Mesh sharedMesh { get { return m_sharedMesh; } set { m_sharedMesh = value; } }

        public override Bounds bounds
        {
            get
            {
                if (m_sharedMesh == null || m_sharedMesh.vertices.Length == 0)
                    return base.bounds;
                Vector3[] v = m_sharedMesh.vertices;
                Bounds b = new Bounds(transform.TransformPoint(v[0]), Vector3.zero);
                for (int i = 1; i < v.Length; ++i)
                    b.Encapsulate(transform.TransformPoint(v[i]));
                return b;
            }
        }

        internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            if (m_sharedMesh == null)
                return false;
            Vector3[] v = m_sharedMesh.vertices;
            int[] tris = m_sharedMesh.triangles;
            Vector2[] uv = m_sharedMesh.uv;
            bool found = false;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = transform.TransformPoint(v[tris[i]]), b = transform.TransformPoint(v[tris[i + 1]]), c = transform.TransformPoint(v[tris[i + 2]]);
                float t, u, w;
                // Only front faces are hit (clockwise seen from the ray), as in Unity.
                Vector3 n = Vector3.Cross(b - a, c - a).normalized;
                if (Vector3.Dot(n, ray.direction) >= 0f || !RayTriangle(ray, a, b, c, out t, out u, out w) || t > maxDistance || (found && t >= hit.m_distance))
                    continue;
                found = true;
                hit.m_distance = t;
                hit.m_point = ray.GetPoint(t);
                hit.m_normal = n;
                hit.m_collider = this;
                if (uv.Length == v.Length)
                    hit.m_textureCoord = uv[tris[i]] * (1f - u - w) + uv[tris[i + 1]] * u + uv[tris[i + 2]] * w;
            }
            return found;
        }

        // Möller-Trumbore: the distance and the barycentric weights of b and c.
        static bool RayTriangle(Ray ray, Vector3 a, Vector3 b, Vector3 c, out float t, out float u, out float w)
        {
            t = u = w = 0f;
            Vector3 e1 = b - a, e2 = c - a;
            Vector3 p = Vector3.Cross(ray.direction, e2);
            float det = Vector3.Dot(e1, p);
            if (Mathf.Abs(det) < 1e-8f)
                return false;
            float inv = 1f / det;
            Vector3 s = ray.origin - a;
            u = Vector3.Dot(s, p) * inv;
            if (u < 0f || u > 1f)
                return false;
            Vector3 q = Vector3.Cross(s, e1);
            w = Vector3.Dot(ray.direction, q) * inv;
            if (w < 0f || u + w > 1f)
                return false;
            t = Vector3.Dot(e2, q) * inv;
            return t >= 0f;
        }
    }

    public class Rigidbody : Component
    {
        internal Vector3 m_velocity;
        internal Vector3 m_angularVelocity;
        internal bool m_isKinematic;
        internal bool m_useGravity = true;
        internal float m_mass = 1f;
        internal RigidbodyConstraints m_constraints;
        // Forces given since the last step, as a change of velocity (linear, angular).
        internal Vector3 m_pendingVelocity, m_pendingAngular;

        public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }
        public bool isKinematic { get { return m_isKinematic; } set { m_isKinematic = value; } }
        public bool useGravity { get { return m_useGravity; } set { m_useGravity = value; } }
        public float mass { get { return m_mass; } set { m_mass = value; } }
        public RigidbodyConstraints constraints { get { return m_constraints; } set { m_constraints = value; } }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode) { m_pendingVelocity += Change(force, mode); }
        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        /// <summary>
        /// Torque is divided by the mass like a force, while Unity divides it by the body's inertia
        /// tensor.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode) { m_pendingAngular += Change(torque, mode); }

        // The change of velocity that a force gives over one fixed step.
        Vector3 Change(Vector3 f, ForceMode mode)
        {
            if (m_isKinematic)
                return Vector3.zero;
            float m = m_mass > 0f ? m_mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: return f * (Time.fixedDeltaTime / m);
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                case ForceMode.Impulse: return f / m;
                default: return f;
            }
        }
    }

    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16,
        FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    // A joint holds its body to the connected body: PhysicsWorld keeps the pose between them that
    // they had when the joint first stepped.
    public class Joint : Component
    {
        internal Rigidbody m_connectedBody;
        internal bool m_bound;
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;

        public Rigidbody connectedBody { get { return m_connectedBody; } set { m_connectedBody = value; m_bound = false; } }
    }

    public class FixedJoint : Joint { }
    /// <summary>
    /// PhysicsWorld holds it as rigidly as a FixedJoint, while in Unity a ConfigurableJoint's
    /// motions are free by default and it holds nothing until they are locked or limited.
    /// </summary>
    public class ConfigurableJoint : Joint { }

    public struct RaycastHit
    {
        internal Vector3 m_point, m_normal;
        internal float m_distance;
        internal Collider m_collider;
        internal Vector2 m_textureCoord;

        public Vector3 point { get { return m_point; } set { m_point = value; } }
        public Vector3 normal { get { return m_normal; } set { m_normal = value; } }
        public float distance { get { return m_distance; } set { m_distance = value; } }
        public Collider collider { get { return m_collider; } }
        public Transform transform { get { return m_collider != null ? m_collider.transform : null; } }
        public Vector2 textureCoord { get { return m_textureCoord; } }
    }

    public struct ContactPoint
    {
        internal Vector3 m_point, m_normal;
        internal Collider m_otherCollider;

        public Vector3 point { get { return m_point; } }
        public Vector3 normal { get { return m_normal; } }
        public Collider otherCollider { get { return m_otherCollider; } }
    }

    // What OnCollisionEnter receives: the other collider and the contacts, normals pointing from the
    // other collider towards this one.
    public class Collision
    {
        internal Collider m_collider;
        internal ContactPoint[] m_contacts;

        public GameObject gameObject { get { return m_collider.gameObject; } }
        public Transform transform { get { return m_collider.transform; } }
        public ContactPoint[] contacts { get { return m_contacts; } }
    }

    public static class Physics
    {
        // Every layer but Ignore Raycast (layer 2).
        internal const int DefaultRaycastLayers = -5;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, maxDistance, layerMask);
        }
        // The nearest hit.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (RaycastHit h in Hits(ray, maxDistance, layerMask))
                if (!found || h.m_distance < hitInfo.m_distance)
                {
                    hitInfo = h;
                    found = true;
                }
            return found;
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Hits(ray, maxDistance, layerMask).ToArray();
        }

        static List<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in PhysicsWorld.Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                RaycastHit h;
                if (c.Intersect(ray, maxDistance, out h))
                    hits.Add(h);
            }
            return hits;
        }

        // The pair stops colliding and stops sending trigger messages to each other.
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            PhysicsWorld.Ignore(collider1, collider2, ignore);
        }

        internal static void Reset() { gravity = new Vector3(0f, -9.81f, 0f); }
    }
}
