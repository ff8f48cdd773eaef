// Stand-in for Unity's physics (Rigidbody, colliders, contact messages, Raycast) and navigation (NavMeshAgent).
// Not PhysX: bodies move by their velocity each physics step, colliders are spheres and axis-aligned boxes (a
// capsule is taken as its box), and when two start to overlap their scripts get OnTriggerEnter or OnCollisionEnter.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;

        /// <summary>
        /// Mass is ignored: both modes change velocity as Unity's do on a body of mass 1.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!isKinematic)
                velocity += mode == ForceMode.Impulse ? force : force * Time.deltaTime;
        }
    }

    public abstract class Collider : Behaviour
    {
        public bool isTrigger;

        /// <summary>
        /// Unlike Unity, a collider has no center offset and ignores the transform's rotation and
        /// scale.
        /// </summary>
        internal Vector3 worldCenter => transform.position;
        internal virtual float sphereRadius => -1;
        internal abstract Vector3 extents { get; }

        internal Rigidbody body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody rb && rb)
                        return rb;
                return null;
            }
        }

        internal Vector3 Closest(Vector3 p)
        {
            Vector3 c = worldCenter, e = extents;
            if (sphereRadius >= 0)
                return c + (p - c).normalized * Math.Min(sphereRadius, (p - c).magnitude);
            return new Vector3(Math.Clamp(p.x, c.x - e.x, c.x + e.x), Math.Clamp(p.y, c.y - e.y, c.y + e.y), Math.Clamp(p.z, c.z - e.z, c.z + e.z));
        }

        internal bool Contains(Vector3 p) => (Closest(p) - p).sqrMagnitude < 1e-8f;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override float sphereRadius => radius;
        internal override Vector3 extents => new Vector3(radius, radius, radius);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
        internal override Vector3 extents => size / 2;
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f, height = 2;
        internal override Vector3 extents => new Vector3(radius, Math.Max(radius, height / 2), radius);
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
        /// <summary>
        /// Unity gives the object of the other collider's attached Rigidbody when there is one;
        /// here it is the collider's own object.
        /// </summary>
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders() => new List<Collider>(Object.FindObjectsOfType<Collider>()).FindAll(c => c.enabled);

        /// <summary>The nearest collider that the ray meets, leaving out any that holds the origin.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            Vector3 d = direction.normalized;
            foreach (Collider c in Colliders())
            {
                if (c.Contains(origin))
                    continue;
                float t = Distance(c, origin, d);
                if (t >= 0 && t < hitInfo.distance)
                    hitInfo = new RaycastHit { point = origin + d * t, collider = c, distance = t };
            }
            return hitInfo.collider != null;
        }

        static float Distance(Collider c, Vector3 o, Vector3 d)
        {
            Vector3 center = c.worldCenter;
            if (c.sphereRadius >= 0)
            {
                Vector3 oc = o - center;
                float b = Vector3.Dot(oc, d), disc = b * b - oc.sqrMagnitude + c.sphereRadius * c.sphereRadius;
                return disc < 0 ? -1 : -b - (float)Math.Sqrt(disc);
            }
            float near = 0, far = float.MaxValue;
            float[] oa = { o.x, o.y, o.z }, da = { d.x, d.y, d.z }, ca = { center.x, center.y, center.z };
            float[] ea = { c.extents.x, c.extents.y, c.extents.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(da[i]) < 1e-6f)
                {
                    if (Math.Abs(oa[i] - ca[i]) > ea[i])
                        return -1;
                    continue;
                }
                float t1 = (ca[i] - ea[i] - oa[i]) / da[i], t2 = (ca[i] + ea[i] - oa[i]) / da[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : -1;
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a.sphereRadius >= 0)
                return (b.Closest(a.worldCenter) - a.worldCenter).magnitude < a.sphereRadius;
            if (b.sphereRadius >= 0)
                return Overlap(b, a);
            Vector3 d = a.worldCenter - b.worldCenter, e = a.extents + b.extents;
            return Math.Abs(d.x) < e.x && Math.Abs(d.y) < e.y && Math.Abs(d.z) < e.z;
        }

        /// <summary>Moves the bodies and agents, then reports the pairs of colliders that started to overlap.</summary>
        internal static void Step()
        {
            // There is no gravity, drag or collision response, unlike Unity, where bodies fall by
            // default and solid colliders stop each other.
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
                if (!rb.isKinematic)
                    rb.transform.position += rb.velocity * Time.deltaTime;
            foreach (AI.NavMeshAgent agent in Object.FindObjectsOfType<AI.NavMeshAgent>())
                agent.Move();
            List<Collider> all = Colliders();
            List<Rigidbody> bodies = all.ConvertAll(c => c.body);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    // Unity sends no collision messages between two kinematic bodies, or between a
                    // kinematic body and a collider without one; here those pairs still get them.
                    if ((!ra && !rb) || (ra && ra == rb) || !Overlap(a, b))
                        continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b)))
                        continue;
                    // Only the Enter messages are sent; Unity also sends the Stay and Exit ones.
                    if (a.isTrigger || b.isTrigger)
                    {
                        Tell(a.gameObject, "OnTriggerEnter", b);
                        Tell(b.gameObject, "OnTriggerEnter", a);
                    }
                    else
                    {
                        Tell(a.gameObject, "OnCollisionEnter", Contact(b, a));
                        Tell(b.gameObject, "OnCollisionEnter", Contact(a, b));
                    }
                }
            touching = now;
        }

        // The contact point is taken on the other collider, nearest to this one's center.
        static Collision Contact(Collider other, Collider self) =>
            new Collision { collider = other, contacts = new[] { new ContactPoint { point = other.Closest(self.worldCenter) } } };

        static void Tell(GameObject go, string message, object arg)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour m && m.live)
                    Engine.Send(m, message, arg);
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, acceleration = 8, stoppingDistance;
        public bool isStopped;
        Vector3 destination;
        bool hasPath;

        public bool isOnNavMesh => enabled && gameObject.activeInHierarchy;

        /// <summary>
        /// This always returns true, whereas Unity returns false and reports an error for an agent
        /// that is not on a NavMesh.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        /// <summary>Walks toward the destination at speed, halting within stoppingDistance.</summary>
        internal void Move()
        {
            // The agent moves in a straight line at constant speed, ignores acceleration and never
            // turns; a Unity agent follows a path around obstacles.
            if (isOnNavMesh && hasPath && !isStopped && Vector3.Distance(transform.position, destination) > stoppingDistance)
                transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
        }
    }
}
