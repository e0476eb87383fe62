// Part of a plain stand-in for the Unity engine: plain physics. Box colliders with world bounds, trigger
// enter/stay/exit messages, gravity on rigidbodies, ray and capsule tests. No solver, no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        /// <summary>The collider's box in its object's local space.</summary>
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);
        /// <summary>The axis-aligned world box around the local box carried through the world matrix.</summary>
        public Bounds bounds { get { Bounds b = LocalBox; return transform.World.Box(b.center, b.extents); } }
        internal bool Live => enabled && !dead && go.activeInHierarchy;

        /// <summary>Tests this collider alone (false if disabled or inactive, or if the ray starts inside).</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return Live && Physics.Slab(this, ray, maxDistance, ref hitInfo);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds LocalBox => new Bounds(center, size);
    }

    public class Rigidbody : Component
    {
        [NonSerialized] public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
    }

    public static class Physics
    {
        /// <summary>Every layer but 2 ("Ignore Raycast").</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        /// <summary>The trigger pairs overlapping at the last step, keyed by their two instance ids.</summary>
        internal static Dictionary<long, (Collider a, Collider b)> touching = new Dictionary<long, (Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers) => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray, out _, maxDistance, layerMask);

        /// <summary>The nearest hit among enabled colliders (triggers too) on active objects whose layer is in the mask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool found = false;
            foreach (var c in Colliders(layerMask))
            {
                var hit = default(RaycastHit);
                if (Slab(c, ray, maxDistance, ref hit) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>True if a collider in the mask lies within radius of the segment start-end.</summary>
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers)
        {
            foreach (var c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                // The distance from a point sliding along the segment to a box is convex: a ternary search finds its least.
                float lo = 0, hi = 1;
                for (int i = 0; i < 40; i++)
                {
                    float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                    if (b.SqrDistance(start + (end - start) * m1) <= b.SqrDistance(start + (end - start) * m2)) hi = m2;
                    else lo = m1;
                }
                if (b.SqrDistance(start + (end - start) * lo) <= radius * radius) return true;
            }
            return false;
        }

        static Collider[] all = new Collider[0];
        static int allVersion = -1;
        static IEnumerable<Collider> Colliders(int layerMask)
        {
            if (allVersion != EngineHost.version)
            {
                all = EngineHost.components.OfType<Collider>().ToArray();
                allVersion = EngineHost.version;
            }
            foreach (var c in all)
                if ((layerMask & (1 << c.go.layer)) != 0 && c.Live) yield return c;
        }

        /// <summary>Ray against the collider's world box (slab test); no hit from inside, as the engine does.</summary>
        internal static bool Slab(Collider c, Ray ray, float maxDistance, ref RaycastHit hit)
        {
            Bounds b = c.bounds;
            Vector3 o = ray.origin, d = ray.direction, lo = b.min, hi = b.max;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) { near = t1; axis = i; }
                if (t2 < far) far = t2;
                if (near > far) return false;
            }
            if (axis < 0 || near < 0 || near > maxDistance) return false;
            var normal = Vector3.zero;
            normal[axis] = d[axis] > 0 ? -1 : 1;
            hit = new RaycastHit { point = ray.GetPoint(near), distance = near, normal = normal, collider = c };
            return true;
        }

        /// <summary>After FixedUpdate: gravity, then trigger messages.</summary>
        internal static void Step(float dt)
        {
            var live = new List<(Collider c, Bounds b)>();
            foreach (var comp in EngineHost.components.ToArray())
            {
                if (comp is Rigidbody r && !r.dead && !r.isKinematic && r.go.activeInHierarchy)
                {
                    if (r.useGravity) r.velocity += gravity * dt;
                    r.transform.position += r.velocity * dt;
                }
            }
            foreach (var c in Colliders(~0)) live.Add((c, c.bounds));

            // Sort and sweep along x: only boxes whose x ranges meet are compared.
            live.Sort((p, q) => p.b.min.x.CompareTo(q.b.min.x));
            var now = new Dictionary<long, (Collider a, Collider b)>();
            for (int i = 0; i < live.Count; i++)
            {
                var (a, ba) = live[i];
                float right = ba.max.x;
                for (int j = i + 1; j < live.Count && live[j].b.min.x <= right; j++)
                {
                    var (b, bb) = live[j];
                    if ((a.isTrigger || b.isTrigger) && a.go != b.go && ba.Intersects(bb))
                    {
                        var pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                        now[((long)pair.Item1.GetInstanceID() << 32) | (uint)pair.Item2.GetInstanceID()] = pair;
                    }
                }
            }
            var before = touching;
            touching = now;
            foreach (var pair in now)
                Send(pair.Value, before.ContainsKey(pair.Key) ? m => m.OnTriggerStay : m => m.OnTriggerEnter, true);
            foreach (var pair in before)
                if (!now.ContainsKey(pair.Key)) Send(pair.Value, m => m.OnTriggerExit, false);
        }

        static void Send((Collider a, Collider b) pair, Func<Messages, Action<MonoBehaviour, Collider>> pick, bool activeOnly)
        {
            SendTo(pair.a.go, pair.b, pick, activeOnly);
            SendTo(pair.b.go, pair.a, pick, activeOnly);
        }

        static void SendTo(GameObject g, Collider other, Func<Messages, Action<MonoBehaviour, Collider>> pick, bool activeOnly)
        {
            if (g.dead || activeOnly && !g.activeInHierarchy) return;
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour b && !b.dead) pick(b.Messages)?.Invoke(b, other);
        }
    }
}
