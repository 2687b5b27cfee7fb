// Stand-in for the physics engine's step in Unity, run by Engine after each FixedUpdate: it moves
// the bodies (forces, gravity, constraints, joints), keeps a moving body out of the solid colliders
// it touches, and sends OnTriggerEnter/Stay/Exit and OnCollisionEnter from the overlap of collider
// bounds. As in Unity, a pair interacts only when one side has a Rigidbody (for a solid contact, a
// non-kinematic one), and colliders of the same body never interact.
using System.Collections.Generic;

namespace UnityEngine
{
    static class PhysicsWorld
    {
        // How close two solid colliders count as touching (Unity's default contact offset).
        const float ContactOffset = 0.01f;
        static readonly HashSet<(Collider, Collider)> s_ignored = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

        internal static void Reset()
        {
            s_ignored.Clear();
            s_touching.Clear();
        }

        static (Collider, Collider) Key(Collider a, Collider b)
        {
            return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
        }

        internal static void Ignore(Collider a, Collider b, bool ignore)
        {
            if (a == null || b == null)
                return;
            if (ignore)
            {
                s_ignored.Add(Key(a, b));
                s_touching.Remove(Key(a, b));
            }
            else
                s_ignored.Remove(Key(a, b));
        }

        internal static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (Object o in Engine.FindAll(typeof(Collider)))
                if (((Collider)o).m_enabled)
                    list.Add((Collider)o);
            return list;
        }

        internal static void Step()
        {
            Move(Time.fixedDeltaTime);
            Detect();
        }

        static void Move(float dt)
        {
            foreach (Object o in Engine.FindAll(typeof(Rigidbody)))
            {
                Rigidbody rb = (Rigidbody)o;
                Transform t = rb.transform;
                Joint joint = rb.GetComponent<Joint>();
                Vector3 dv = rb.m_pendingVelocity, dw = rb.m_pendingAngular;
                rb.m_pendingVelocity = rb.m_pendingAngular = Vector3.zero;
                if (joint != null)
                {
                    // The jointed body follows its connected body and takes no forces or gravity,
                    // and the connected body is never pulled back, while Unity's solver acts on
                    // both bodies.
                    Hold(joint, t);
                    continue;
                }
                if (rb.m_isKinematic)
                    continue;
                rb.m_velocity += dv;
                rb.m_angularVelocity += dw;
                if (rb.m_useGravity)
                    rb.m_velocity += Physics.gravity * dt;
                rb.m_velocity = Freeze(rb.m_velocity, rb.m_constraints, 2);
                rb.m_angularVelocity = Freeze(rb.m_angularVelocity, rb.m_constraints, 16);
                t.position += rb.m_velocity * dt;
                // The spin is never damped here, while Unity slows it by the body's angular drag,
                // 0.05 by default.
                if (rb.m_angularVelocity != Vector3.zero)
                    t.rotation = Quaternion.AngleAxis(rb.m_angularVelocity.magnitude * dt * Mathf.Rad2Deg, rb.m_angularVelocity) * t.rotation;
            }
        }

        // Zeroes the axes that the constraints freeze; firstFlag is X's flag (Y and Z follow it).
        static Vector3 Freeze(Vector3 v, RigidbodyConstraints c, int firstFlag)
        {
            for (int axis = 0; axis < 3; ++axis)
                if (((int)c & (firstFlag << axis)) != 0)
                    v[axis] = 0f;
            return v;
        }

        // A joint keeps the pose relative to its connected body (or the world) that it first had.
        static void Hold(Joint joint, Transform t)
        {
            Rigidbody other = joint.m_connectedBody;
            Vector3 basePos = other != null ? other.transform.position : Vector3.zero;
            Quaternion baseRot = other != null ? other.transform.rotation : Quaternion.identity;
            if (!joint.m_bound)
            {
                joint.m_bound = true;
                joint.m_localPosition = Quaternion.Inverse(baseRot) * (t.position - basePos);
                joint.m_localRotation = Quaternion.Inverse(baseRot) * t.rotation;
            }
            t.position = basePos + baseRot * joint.m_localPosition;
            t.rotation = baseRot * joint.m_localRotation;
            Rigidbody rb = joint.GetComponent<Rigidbody>();
            if (rb != null)
                rb.m_velocity = other != null ? other.m_velocity : Vector3.zero;
        }

        static bool Dynamic(Rigidbody rb) { return rb != null && !rb.m_isKinematic; }

        static void Detect()
        {
            s_ignored.RemoveWhere(p => p.Item1.m_destroyed || p.Item2.m_destroyed);
            List<Collider> colliders = Colliders();
            var bodies = new Rigidbody[colliders.Count];
            var bounds = new Bounds[colliders.Count];
            for (int i = 0; i < colliders.Count; ++i)
            {
                bodies[i] = colliders[i].attachedRigidbody;
                bounds[i] = colliders[i].bounds;
            }
            var now = new HashSet<(Collider, Collider)>();
            var messages = new List<System.Action>();
            for (int i = 0; i < colliders.Count; ++i)
            {
                for (int j = i + 1; j < colliders.Count; ++j)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = bodies[i], rbb = bodies[j];
                    if ((ra == null && rbb == null) || ra == rbb)
                        continue;
                    var key = Key(a, b);
                    if (s_ignored.Contains(key))
                        continue;
                    bool trigger = a.m_isTrigger || b.m_isTrigger;
                    if (!trigger && !Dynamic(ra) && !Dynamic(rbb))
                        continue;
                    Bounds ba = bounds[i], bb = bounds[j];
                    if (!trigger)
                    {
                        ba.Expand(ContactOffset);
                        bb.Expand(ContactOffset);
                    }
                    if (!ba.Intersects(bb))
                        continue;
                    now.Add(key);
                    bool entered = !s_touching.Contains(key);
                    if (trigger)
                    {
                        string message = entered ? "OnTriggerEnter" : "OnTriggerStay";
                        messages.Add(() => SendBoth(a, b, message, b, a));
                    }
                    else
                    {
                        Collision ca, cb;
                        Resolve(a, b, ra, rbb, out ca, out cb);
                        // Only OnCollisionEnter is sent, while Unity also sends OnCollisionStay
                        // while the contact lasts and OnCollisionExit when it ends.
                        if (entered)
                            messages.Add(() => SendBoth(a, b, "OnCollisionEnter", ca, cb));
                    }
                }
            }
            foreach (var key in s_touching)
            {
                Collider a = key.Item1, b = key.Item2;
                if (!now.Contains(key) && a.Live && b.Live && (a.m_isTrigger || b.m_isTrigger))
                    messages.Add(() => SendBoth(a, b, "OnTriggerExit", b, a));
            }
            s_touching = now;
            foreach (System.Action m in messages)
                m();
        }

        // The message goes to the collider's object and, when they differ, to its body's object.
        static void SendBoth(Collider a, Collider b, string message, object toA, object toB)
        {
            Send(a, message, toA);
            Send(b, message, toB);
        }

        static void Send(Collider c, string message, object arg)
        {
            if (!c)
                return;
            GameObject go = c.gameObject;
            Messages.SendToObject(go, message, arg, true);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != go)
                Messages.SendToObject(rb.gameObject, message, arg, true);
        }

        // The contact of two solid colliders: along the axis of least overlap, the moving bodies are
        // put back to touching and lose the velocity that takes them into each other.
        static void Resolve(Collider a, Collider b, Rigidbody ra, Rigidbody rb, out Collision ca, out Collision cb)
        {
            Bounds ba = a.bounds, bb = b.bounds;
            Vector3 lo = Vector3.Max(ba.min, bb.min), hi = Vector3.Min(ba.max, bb.max);
            int axis = 0;
            for (int i = 1; i < 3; ++i)
                if (hi[i] - lo[i] < hi[axis] - lo[axis])
                    axis = i;
            Vector3 n = Vector3.zero;
            n[axis] = ba.center[axis] >= bb.center[axis] ? 1f : -1f;
            float depth = Mathf.Max(0f, hi[axis] - lo[axis]);
            Vector3 point = (lo + hi) * 0.5f;
            bool da = Dynamic(ra), db = Dynamic(rb);
            // Two moving bodies share the push-out equally whatever their masses, while Unity's
            // solver weighs the response by mass.
            float share = da && db ? 0.5f : 1f;
            if (da)
            {
                ra.transform.position += n * (depth * share);
                float into = Vector3.Dot(ra.m_velocity, n);
                if (into < 0f)
                    ra.m_velocity -= n * into;
            }
            if (db)
            {
                rb.transform.position -= n * (depth * share);
                float into = Vector3.Dot(rb.m_velocity, -n);
                if (into < 0f)
                    rb.m_velocity += n * into;
            }
            ca = Make(a, b, point, n);
            cb = Make(b, a, point, -n);
        }

        static Collision Make(Collider self, Collider other, Vector3 point, Vector3 normal)
        {
            var cp = new ContactPoint { m_point = point, m_normal = normal, m_otherCollider = other };
            return new Collision { m_collider = other, m_contacts = new[] { cp } };
        }
    }
}
