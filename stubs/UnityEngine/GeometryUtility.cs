// Stand-in for Unity's GeometryUtility: a camera's six frustum planes (normals inward: left,
// right, bottom, top, near, far) and the test of a box against planes.
namespace UnityEngine
{
    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            float n = camera.nearClipPlane, f = camera.farClipPlane;
            Vector3[] c = new Vector3[8];
            for (int i = 0; i < 8; ++i)
                c[i] = camera.ViewportToWorldPoint(new Vector3(i & 1, (i >> 1) & 1, (i & 4) == 0 ? n : f));
            Vector3 inside = Vector3.zero;
            foreach (Vector3 v in c)
                inside += v / 8f;
            return new[]
            {
                Inward(c[0], c[2], c[4], inside), Inward(c[1], c[3], c[5], inside),
                Inward(c[0], c[1], c[4], inside), Inward(c[2], c[3], c[6], inside),
                Inward(c[0], c[1], c[2], inside), Inward(c[4], c[5], c[6], inside)
            };
        }

        static Plane Inward(Vector3 a, Vector3 b, Vector3 c, Vector3 inside)
        {
            Plane p = new Plane(a, b, c);
            return p.GetDistanceToPoint(inside) >= 0f ? p : new Plane(-p.normal, -p.distance);
        }

        // False when the box lies wholly behind one of the planes.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane p in planes)
            {
                Vector3 far = bounds.center;
                for (int axis = 0; axis < 3; ++axis)
                    far[axis] += p.normal[axis] >= 0f ? bounds.extents[axis] : -bounds.extents[axis];
                if (p.GetDistanceToPoint(far) < 0f)
                    return false;
            }
            return true;
        }
    }
}
