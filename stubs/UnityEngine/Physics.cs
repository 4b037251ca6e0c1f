// Stand-in for UnityEngine's Physics, PhysicsScene, RaycastHit, Collision (engine, not rebuilt): queries against plain collider shapes; Simulate moves rigidbodies and sends trigger/collision messages. One physics scene for all scenes.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        /// <summary>
        /// This always gives the collider's transform; Unity gives the attached Rigidbody's
        /// transform when the collider has one, and the collider's only when it has none.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
    }

    public class Collision
    {
        public Collider collider;
        public Rigidbody rigidbody;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;
        public int contactCount => contacts.Length;
        public ContactPoint GetContact(int index) => contacts[index];
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static float bounceThreshold = 2f;
        public static bool queriesHitTriggers = true;
        public static PhysicsScene defaultPhysicsScene => default;

        static readonly bool[,] _ignoreLayers = new bool[32, 32];
        static readonly HashSet<(int, int)> _ignorePairs = new HashSet<(int, int)>();
        static List<Contact> _contacts = new List<Contact>();

        static Physics()
        {
            EngineHost.Resetting += () =>
            {
                gravity = new Vector3(0f, -9.81f, 0f); queriesHitTriggers = true;
                Array.Clear(_ignoreLayers); _ignorePairs.Clear(); _contacts.Clear();
            };
        }

        static (int, int) Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore) _ignorePairs.Add(Key(collider1, collider2)); else _ignorePairs.Remove(Key(collider1, collider2));
        }
        public static bool GetIgnoreCollision(Collider collider1, Collider collider2) => _ignorePairs.Contains(Key(collider1, collider2));
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) => _ignoreLayers[layer1, layer2] = _ignoreLayers[layer2, layer1] = ignore;
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => _ignoreLayers[layer1, layer2];
        internal static bool IgnoresLayers(int l1, int l2) => _ignoreLayers[l1 & 31, l2 & 31];
        internal static bool Ignores(Collider a, Collider b) => IgnoresLayers(a.gameObject.layer, b.gameObject.layer) || GetIgnoreCollision(a, b);

        internal static List<Collider> Live()
        {
            Collider._all.RemoveAll(c => c._destroyed);
            return Collider._all.FindAll(c => c.Live);
        }
        static Func<Collider, bool> Filter(int mask, QueryTriggerInteraction q) => c =>
            (mask & (1 << c.gameObject.layer)) != 0
            && (!c.isTrigger || q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers));

        // ---- casts ----
        internal static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, Func<Collider, bool> filter)
        {
            var hits = new List<RaycastHit>();
            float m = direction.magnitude;
            if (m < 1e-9f) return hits;
            Vector3 d = direction / m;
            foreach (Collider c in Live())
                if (filter(c) && c.Shape().Cast(origin, d, radius, out float t, out Vector3 n) && t <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = t, normal = n, point = origin + d * t - n * radius });
            // Hits come back sorted nearest first, so RaycastAll and SphereCastAll results are
            // ordered here. Unity makes no promise about the order of RaycastAll results.
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }
        internal static bool Sweep(Vector3 origin, Vector3 direction, float radius, float maxDistance, Func<Collider, bool> filter, out RaycastHit hit)
        {
            var hits = CastAll(origin, direction, radius, maxDistance, filter);
            hit = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Sweep(origin, direction, 0f, maxDistance, Filter(layerMask, queryTriggerInteraction), out hitInfo);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => CastAll(origin, direction, 0f, maxDistance, Filter(layerMask, queryTriggerInteraction)).ToArray();
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Linecast(start, end, out _, layerMask, queryTriggerInteraction);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Sweep(origin, direction, radius, maxDistance, Filter(layerMask, queryTriggerInteraction), out hitInfo);
        public static bool SphereCast(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCast(ray.origin, radius, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => CastAll(origin, direction, radius, maxDistance, Filter(layerMask, queryTriggerInteraction)).ToArray();
        /// <summary>Approximation: the nearest of sphere casts from both ends and the middle of the capsule.</summary>
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default; bool any = false;
            foreach (Vector3 p in new[] { point1, (point1 + point2) * 0.5f, point2 })
                if (SphereCast(p, radius, direction, out RaycastHit h, maxDistance, layerMask, queryTriggerInteraction) && (!any || h.distance < hitInfo.distance)) { hitInfo = h; any = true; }
            return any;
        }

        // ---- overlaps (results nearest first) ----
        internal static List<Collider> OverlapAll(PhysicsShape shape, int layerMask, QueryTriggerInteraction q)
        {
            var found = new List<Collider>(); var dist = new List<float>();
            var filter = Filter(layerMask, q);
            foreach (Collider c in Live())
            {
                if (!filter(c)) continue;
                PhysicsShape s = c.Shape();
                if (!PhysicsShape.Overlap(shape, s)) continue;
                float d = s.Distance(shape.c);
                int i = 0; while (i < dist.Count && dist[i] <= d) i++;
                found.Insert(i, c); dist.Insert(i, d);
            }
            return found;
        }
        static int Fill(List<Collider> found, Collider[] results)
        {
            int n = Math.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => OverlapAll(PhysicsShape.Capsule(position, position, radius), layerMask, queryTriggerInteraction).ToArray();
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Fill(OverlapAll(PhysicsShape.Capsule(position, position, radius), layerMask, queryTriggerInteraction), results);
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => OverlapAll(PhysicsShape.Capsule(position, position, radius), layerMask, queryTriggerInteraction).Count > 0;
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) => OverlapBox(center, halfExtents, Quaternion.identity);
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => OverlapAll(PhysicsShape.Aligned(center, halfExtents, orientation * Vector3.right, orientation * Vector3.up, orientation * Vector3.forward), layerMask, queryTriggerInteraction).ToArray();
        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => OverlapAll(PhysicsShape.Capsule(point0, point1, radius), layerMask, queryTriggerInteraction).ToArray();

        // ---- the step ----
        sealed class Contact
        {
            public Collider a, b; public bool trigger;
            public bool Same(Collider x, Collider y) => (ReferenceEquals(a, x) && ReferenceEquals(b, y)) || (ReferenceEquals(a, y) && ReferenceEquals(b, x));
        }

        /// <summary>Called by the player loop once per frame after FixedUpdate: moves non-kinematic rigidbodies, then finds overlapping pairs (one a trigger, or solid ones with a non-kinematic rigidbody) and sends OnTrigger/OnCollision Enter/Stay/Exit to both sides (and to the rigidbody's object).</summary>
        public static void Simulate(float step)
        {
            Rigidbody._all.RemoveAll(rb => rb._destroyed);
            foreach (Rigidbody rb in Rigidbody._all.ToArray()) rb.Step(step);

            List<Collider> cols = Live();
            var shapes = new PhysicsShape[cols.Count];
            var bodies = new Rigidbody[cols.Count];
            for (int i = 0; i < cols.Count; i++) { shapes[i] = cols[i].Shape(); bodies[i] = cols[i].attachedRigidbody; }
            var now = new List<Contact>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    // A pair with a trigger passes this test even when neither side has a
                    // Rigidbody, so two static colliders, one of them a trigger, still get
                    // OnTrigger messages here. Unity sends trigger messages only when at least one
                    // side has a Rigidbody.
                    if (!trigger && !(bodies[i] != null && !bodies[i].isKinematic) && !(bodies[j] != null && !bodies[j].isKinematic)) continue;
                    if (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])) continue;
                    if (!shapes[i].AabbOverlaps(shapes[j]) || Ignores(a, b) || !PhysicsShape.Overlap(shapes[i], shapes[j])) continue;
                    now.Add(new Contact { a = a, b = b, trigger = trigger });
                }
            List<Contact> before = _contacts;
            _contacts = now;
            foreach (Contact c in now) Send(c, before.Exists(p => p.Same(c.a, c.b)) ? "Stay" : "Enter");
            foreach (Contact p in before) if (!now.Exists(c => c.Same(p.a, p.b))) Send(p, "Exit");
        }

        static void Send(Contact c, string phase)
        {
            Deliver(c.a, c.b, c.trigger, phase);
            Deliver(c.b, c.a, c.trigger, phase);
        }
        static void Deliver(Collider self, Collider other, bool trigger, string phase)
        {
            if (self == null || self.gameObject == null) return;
            Rigidbody rb = self.attachedRigidbody;
            object arg = other;
            if (!trigger)
            {
                Rigidbody orb = other != null ? other.attachedRigidbody : null;
                Vector3 point = self.Shape().ClosestPoint(other != null ? other.Shape().c : self.Shape().c);
                // The Collision holds a single contact point whose normal is always Vector3.up,
                // whatever the surfaces' real orientation. Unity fills in the actual contact
                // normals and can report several contact points per collision.
                arg = new Collision
                {
                    collider = other, rigidbody = orb,
                    relativeVelocity = (orb != null ? orb.velocity : Vector3.zero) - (rb != null ? rb.velocity : Vector3.zero),
                    contacts = new[] { new ContactPoint { point = point, normal = Vector3.up, thisCollider = self, otherCollider = other } }
                };
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            foreach (GameObject go in rb != null && rb.gameObject != self.gameObject ? new[] { self.gameObject, rb.gameObject } : new[] { self.gameObject })
            {
                try { go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    /// <summary>All scenes share the one physics world (the game loads its maps with LocalPhysicsMode.Physics2D).</summary>
    public struct PhysicsScene
    {
        public bool IsValid() => true;
        public void Simulate(float step) => Physics.Simulate(step);
        public bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Physics.Raycast(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
        public bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Physics.Raycast(origin, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Physics.SphereCast(origin, radius, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public int OverlapSphere(Vector3 position, float radius, Collider[] results, int layerMask = Physics.AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Physics.OverlapSphereNonAlloc(position, radius, results, layerMask, queryTriggerInteraction);
    }

    public static class PhysicsSceneExtensions
    {
        public static PhysicsScene GetPhysicsScene(this Scene scene) => default;
    }
}
