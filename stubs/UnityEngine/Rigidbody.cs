// Stand-in for UnityEngine's Rigidbody (engine, not rebuilt): Physics.Simulate moves a non-kinematic body by its velocity (gravity, drag, frozen axes) and lands it on the solid collider below; no other simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic, useGravity = true, detectCollisions = true;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        internal static readonly List<Rigidbody> _all = new List<Rigidbody>();
        public Rigidbody() { _all.Add(this); }

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// Unity applies MovePosition and MoveRotation at the next physics step; here the transform
        /// is set at once.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;

        /// <summary>
        /// Unity gathers forces and applies them at the next physics step, but this stub changes
        /// velocity at once and takes Time.fixedDeltaTime as that step. For example, Force 10 on
        /// mass 2 with a step of 0.02 adds 0.1, Acceleration 10 adds 0.2, Impulse 10 adds 5 and
        /// VelocityChange 10 adds 10.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float dt = Time.fixedDeltaTime, m = mass > 0f ? mass : 1f;
            velocity += mode == ForceMode.Force ? force * (dt / m) : mode == ForceMode.Acceleration ? force * dt : mode == ForceMode.Impulse ? force / m : force;
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddRelativeForce(Vector3 force, ForceMode forceMode = ForceMode.Force) => AddForce(transform.rotation * force, forceMode);
        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeForce(new Vector3(x, y, z), mode);

        bool Frozen(RigidbodyConstraints c) => (constraints & c) != 0;
        bool Solid(Collider c) => !c.isTrigger && c.attachedRigidbody != this && !Physics.IgnoresLayers(gameObject.layer, c.gameObject.layer);

        internal void Step(float dt)
        {
            if (isKinematic || _destroyed || !Collider.InWorld(gameObject)) return;
            if (useGravity) velocity += Physics.gravity * dt;
            if (drag > 0f) velocity *= 1f / (1f + drag * dt);
            if (Frozen(RigidbodyConstraints.FreezePositionX)) velocity.x = 0f;
            if (Frozen(RigidbodyConstraints.FreezePositionY)) velocity.y = 0f;
            if (Frozen(RigidbodyConstraints.FreezePositionZ)) velocity.z = 0f;
            Vector3 move = velocity * dt;
            if (move.y < 0f)
            {
                // land on what lies below the lowest point of the body's own solid colliders
                bool any = false; Vector3 lo = Vector3.zero, hi = Vector3.zero;
                foreach (Collider c in GetComponentsInChildren<Collider>())
                {
                    if (!c.Live || c.isTrigger || c.attachedRigidbody != this) continue;
                    Bounds b = c.bounds;
                    if (!any) { lo = b.min; hi = b.max; any = true; } else { lo = Vector3.Min(lo, b.min); hi = Vector3.Max(hi, b.max); }
                }
                float lift = Math.Min(0.5f, hi.y - lo.y);
                if (any && Physics.Sweep(new Vector3((lo.x + hi.x) * 0.5f, lo.y + lift, (lo.z + hi.z) * 0.5f), Vector3.down, 0f, lift - move.y, Solid, out RaycastHit hit))
                {
                    move.y = lift - hit.distance;
                    velocity.y = 0f;
                }
            }
            transform.position += move;
        }
    }
}
