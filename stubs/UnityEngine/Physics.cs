// Stand-in for the Unity engine's colliders and ray casts (UnityEngine), for running the game's scripts without Unity.
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;

        // The collider's box in the object's local space.
        internal abstract Bounds localBox { get; }

        // The world axis-aligned box around the collider.
        public Bounds bounds { get { return Physics.WorldBounds(transform, localBox); } }

        // Hits the box from outside only: a ray starting inside a collider does not hit it, as in Unity.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            // The local frame of the object, as origin plus three axes (scale included).
            Vector3 o = transform.TransformPoint(Vector3.zero);
            Vector3 ax = transform.TransformPoint(Vector3.right) - o;
            Vector3 ay = transform.TransformPoint(Vector3.up) - o;
            Vector3 az = transform.TransformPoint(Vector3.forward) - o;
            Vector3 cx = Vector3.Cross(ay, az), cy = Vector3.Cross(az, ax), cz = Vector3.Cross(ax, ay);
            float det = Vector3.Dot(ax, cx);
            if (Mathf.Abs(det) < 1e-12f)
                return false;
            // The ray in local coordinates keeps its parameter, which is the world distance.
            Vector3 p = ray.origin - o, d = ray.direction;
            Vector3 lp = new Vector3(Vector3.Dot(cx, p), Vector3.Dot(cy, p), Vector3.Dot(cz, p)) / det;
            Vector3 ld = new Vector3(Vector3.Dot(cx, d), Vector3.Dot(cy, d), Vector3.Dot(cz, d)) / det;
            Vector3 lo = localBox.min, hi = localBox.max;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            if (!Slab(lp.x, ld.x, lo.x, hi.x, ref enter, ref exit)) return false;
            if (!Slab(lp.y, ld.y, lo.y, hi.y, ref enter, ref exit)) return false;
            if (!Slab(lp.z, ld.z, lo.z, hi.z, ref enter, ref exit)) return false;
            if (enter < 0f || enter > exit || enter > maxDistance)
                return false;
            hitInfo.point = ray.GetPoint(enter);
            hitInfo.distance = enter;
            hitInfo.collider = this;
            return true;
        }

        static bool Slab(float start, float dir, float lo, float hi, ref float enter, ref float exit)
        {
            if (Mathf.Abs(dir) < 1e-12f)
                return start >= lo && start <= hi;
            float t0 = (lo - start) / dir, t1 = (hi - start) / dir;
            if (t0 > t1) { float t = t0; t0 = t1; t1 = t; }
            if (t0 > enter) enter = t0;
            if (t1 < exit) exit = t1;
            return enter <= exit;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Bounds localBox { get { return new Bounds(center, size); } }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;

        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        // The nearest hit among the enabled colliders of active objects on the layers in layerMask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (GameObject go in EngineHost.AllGameObjects)
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                    continue;
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    RaycastHit hit;
                    if (c.enabled && c.Raycast(ray, out hit, found ? hitInfo.distance : maxDistance)
                        && (!found || hit.distance < hitInfo.distance))
                    {
                        hitInfo = hit;
                        found = true;
                    }
                }
            }
            return found;
        }

        // The world axis-aligned box around the 8 corners of a local box.
        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Vector3 lo = local.min, hi = local.max;
            Bounds world = new Bounds(t.TransformPoint(lo), Vector3.zero);
            for (int i = 1; i < 8; i++)
                world.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
            return world;
        }
    }
}
