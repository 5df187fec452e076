// A stand-in for Unity's physics (colliders, character controller, raycasts, trigger enters), written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CollisionFlags { None, Below }

    // Every collider is an axis-aligned box in world space; rotation is ignored.
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal virtual void GetBox(out Vector3 min, out Vector3 max)
        {
            min = max = transform.position;
        }

        // World box from a local center and size, scaled by the lossy scale.
        internal void Box(Vector3 center, Vector3 size, out Vector3 min, out Vector3 max)
        {
            Vector3 s = Vector3.one;
            for (Transform t = transform; t != null; t = t.parent)
            {
                Vector3 l = t.localScale;
                s = new Vector3(s.x * l.x, s.y * l.y, s.z * l.z);
            }
            Vector3 p = transform.position;
            Vector3 c = new Vector3(p.x + center.x * s.x, p.y + center.y * s.y, p.z + center.z * s.z);
            Vector3 h = new Vector3(Mathf.Abs(size.x * s.x) / 2, Mathf.Abs(size.y * s.y) / 2, Mathf.Abs(size.z * s.z) / 2);
            min = c - h;
            max = c + h;
        }

        internal bool Live
        {
            get { return this && enabled && gameObject.activeInHierarchy; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override void GetBox(out Vector3 min, out Vector3 max)
        {
            Box(center, size, out min, out max);
        }
    }

    // The capsule is taken as its bounding box; the ground is the plane y = 0.
    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float height = 2f;
        public float radius = 0.5f;
        public bool isGrounded { get; private set; }

        internal override void GetBox(out Vector3 min, out Vector3 max)
        {
            Box(center, new Vector3(radius * 2, Mathf.Max(height, radius * 2), radius * 2), out min, out max);
        }

        /// <summary>
        /// No collider blocks the motion and no OnControllerColliderHit is sent; only the y = 0
        /// ground stops it, unlike Unity's controller, which collides with the scene's colliders.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 p = transform.position + motion;
            isGrounded = p.y <= 0;
            if (isGrounded)
                p.y = 0;
            transform.position = p;
            Physics.Step();
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }
    }

    public class ControllerColliderHit
    {
    }

    /// <summary>
    /// Nothing moves a Rigidbody here: there is no simulation, so useGravity has no effect.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool useGravity = true;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        // Controller/trigger pairs overlapping at the last check.
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Live(int mask)
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.Live && (mask & (1 << c.gameObject.layer)) != 0)
                    list.Add(c);
            return list;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask);
        }

        // Nearest box the ray enters from outside within maxDistance.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Live(layerMask))
            {
                Vector3 min, max;
                c.GetBox(out min, out max);
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float o = At(origin, i), v = At(d, i), lo = At(min, i), hi = At(max, i);
                    if (v == 0)
                    {
                        miss = o < lo || o > hi;
                        continue;
                    }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                    miss = near > far;
                }
                if (miss || near < 0 || near > best)
                    continue;
                best = near;
                found = true;
                hitInfo.collider = c;
                hitInfo.distance = near;
                hitInfo.point = origin + d * near;
            }
            return found;
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(start, end - start, (end - start).magnitude, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Live(layerMask))
            {
                Vector3 min, max;
                c.GetBox(out min, out max);
                float sq = 0;
                for (int i = 0; i < 3; i++)
                {
                    float e = Mathf.Clamp(At(position, i), At(min, i), At(max, i)) - At(position, i);
                    sq += e * e;
                }
                if (sq <= radius * radius)
                    list.Add(c);
            }
            return list.ToArray();
        }

        // Sends OnTriggerEnter to both objects when a controller's box first overlaps a trigger's.
        internal static void Step()
        {
            // Only CharacterController-against-trigger pairs are checked, and only OnTriggerEnter
            // is sent; Unity also reports Rigidbody overlaps and sends OnTriggerStay and
            // OnTriggerExit.
            List<Collider> all = Live(AllLayers);
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> enters = new List<(Collider, Collider)>();
            foreach (Collider cc in all)
            {
                if (!(cc is CharacterController))
                    continue;
                Vector3 a0, a1;
                cc.GetBox(out a0, out a1);
                foreach (Collider tr in all)
                {
                    if (!tr.isTrigger || tr == cc || Within(tr.transform, cc.transform))
                        continue;
                    Vector3 b0, b1;
                    tr.GetBox(out b0, out b1);
                    if (a0.x > b1.x || b0.x > a1.x || a0.y > b1.y || b0.y > a1.y || a0.z > b1.z || b0.z > a1.z)
                        continue;
                    now.Add((cc, tr));
                    if (!touching.Contains((cc, tr)))
                        enters.Add((cc, tr));
                }
            }
            touching = now;
            foreach (var (cc, tr) in enters)
            {
                if (cc.Live && tr.Live)
                {
                    cc.gameObject.SendMessage("OnTriggerEnter", tr);
                    tr.gameObject.SendMessage("OnTriggerEnter", cc);
                }
            }
        }

        static float At(Vector3 v, int i)
        {
            return i == 0 ? v.x : i == 1 ? v.y : v.z;
        }

        // A trigger inside the controller's own hierarchy is part of the same body.
        static bool Within(Transform t, Transform root)
        {
            for (; t != null; t = t.parent)
                if (t == root)
                    return true;
            return false;
        }
    }
}
