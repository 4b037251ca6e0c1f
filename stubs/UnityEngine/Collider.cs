// Stand-in for UnityEngine's colliders (engine, not rebuilt): Collider, Box/Sphere/Capsule/Mesh/TerrainCollider, Terrain, TerrainData, CharacterController; plain world shapes from the transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal static readonly List<Collider> _all = new List<Collider>(); // every collider made; the world's are those Live
        protected Collider() { _all.Add(this); }
        internal abstract PhysicsShape Shape();
        internal bool Live => !_destroyed && enabled && InWorld(gameObject);
        internal static bool InWorld(GameObject go) => go != null && go.activeInHierarchy && go.scene.isLoaded;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public Bounds bounds => Shape().bounds;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        internal override PhysicsShape Shape() => PhysicsShape.Box(transform, center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        internal override PhysicsShape Shape() => PhysicsShape.Sphere(transform, center, radius);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f, height = 2f;
        public int direction = 1; // 0 = X, 1 = Y, 2 = Z
        internal override PhysicsShape Shape() => PhysicsShape.Capsule(transform, center, radius, height, direction);
    }

    /// <summary>No mesh data: the collider is the box center/size in local space (not Unity API; the host sets them to the mesh's bounds, ConeCollider.ReCreate sets them too).</summary>
    public class MeshCollider : Collider
    {
        public bool convex;
        public Vector3 center = Vector3.zero, size = Vector3.one;
        internal override PhysicsShape Shape() => PhysicsShape.Box(transform, center, size);
    }

    /// <summary>Terrain data is its size only: the collider is the flat-topped box from the object's position to position + size (the host sets size.x/z, and y for the height; y 0 = a flat plane).</summary>
    public class TerrainData : Object
    {
        public Vector3 size = new Vector3(1000f, 0f, 1000f);
    }

    public class TerrainCollider : Collider
    {
        public TerrainData terrainData;
        internal override PhysicsShape Shape()
        {
            Vector3 s = terrainData != null ? terrainData.size : Vector3.zero;
            return PhysicsShape.Aligned(transform.position + s * 0.5f, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f, Vector3.right, Vector3.up, Vector3.forward);
        }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData;
        public bool drawHeightmap = true, drawTreesAndFoliage = true;
    }

    /// <summary>A capsule along Y. Move slides the transform: sideways it stops at solid (non-trigger) colliders, downward it lands on the solid collider below (isGrounded, CollisionFlags.Below; steps up to the capsule's radius), upward it stops under one (Above). Colliders on its object and children are ignored.</summary>
    public class CharacterController : Collider
    {
        const float Skin = 0.01f;
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f, height = 2f, slopeLimit = 45f, stepOffset = 0.3f, skinWidth = 0.08f, minMoveDistance = 0.001f;
        public bool detectCollisions = true;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        internal override PhysicsShape Shape() => PhysicsShape.Capsule(transform, center, radius, height, 1);

        bool Solid(Collider c) => !c.isTrigger && !c.transform.IsChildOf(transform) && !Physics.Ignores(this, c);
        bool Sweep(Vector3 from, Vector3 dir, float r, float dist, out RaycastHit hit) => Physics.Sweep(from, dir, r, dist, Solid, out hit);

        public CollisionFlags Move(Vector3 motion)
        {
            if (!Live) return CollisionFlags.None;
            CollisionFlags f = CollisionFlags.None;
            Vector3 start = transform.position, moved = Vector3.zero;
            PhysicsShape s = Shape();
            Vector3 side = new Vector3(motion.x, 0f, motion.z);
            float len = side.magnitude;
            if (len > 1e-6f)
            {
                Vector3 dir = side / len, low = s.a + Vector3.up * Math.Min(stepOffset, s.b.y - s.a.y);
                foreach (Vector3 p in new[] { low, s.b })
                    if (Sweep(p, dir, s.r, len + Skin, out RaycastHit hit)) { len = Math.Min(len, Math.Max(0f, hit.distance - Skin)); f |= CollisionFlags.Sides; }
                moved = dir * len;
            }
            if (motion.y < 0f)
            {
                float lift = s.r;
                if (Sweep(s.a + moved + Vector3.up * lift, Vector3.down, s.r, lift - motion.y, out RaycastHit hit)) { moved.y = lift - hit.distance; f |= CollisionFlags.Below; }
                else moved.y = motion.y;
            }
            else if (motion.y > 0f)
            {
                if (Sweep(s.b + moved, Vector3.up, s.r, motion.y + Skin, out RaycastHit hit)) { moved.y = Math.Max(0f, hit.distance - Skin); f |= CollisionFlags.Above; }
                else moved.y = motion.y;
            }
            transform.position = start + moved;
            velocity = Time.deltaTime > 0f ? moved / Time.deltaTime : Vector3.zero;
            collisionFlags = f;
            isGrounded = (f & CollisionFlags.Below) != 0;
            return f;
        }
    }
}
