// Stand-in for the engine's collision geometry (engine, not rebuilt): a collider's world shape is an oriented box or a capsule (a sphere is a capsule of zero length).
using System;

namespace UnityEngine
{
    internal struct PhysicsShape
    {
        const float Eps = 1e-3f;
        public bool box;
        public Vector3 c, ax, ay, az, h;   // box: center, unit axes, half extents
        public Vector3 a, b; public float r; // capsule: segment and radius
        public Vector3 min, max;           // world AABB

        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        // world pose in one walk up the hierarchy (same composition as Transform.TransformPoint)
        static void Pose(Transform t, out Vector3 pos, out Quaternion rot, out Vector3 scale)
        {
            pos = t.localPosition; rot = t.localRotation; scale = t.localScale;
            for (Transform p = t.parent; p != null; p = p.parent)
            {
                pos = p.localPosition + p.localRotation * Vector3.Scale(p.localScale, pos);
                rot = p.localRotation * rot; scale = Vector3.Scale(p.localScale, scale);
            }
        }

        public static PhysicsShape Box(Transform t, Vector3 center, Vector3 size)
        {
            Pose(t, out Vector3 pos, out Quaternion q, out Vector3 s);
            return Aligned(pos + q * Vector3.Scale(s, center), Abs(Vector3.Scale(s, size)) * 0.5f, q * Vector3.right, q * Vector3.up, q * Vector3.forward);
        }
        public static PhysicsShape Aligned(Vector3 center, Vector3 half, Vector3 ax, Vector3 ay, Vector3 az)
        {
            var s = new PhysicsShape { box = true, c = center, h = half, ax = ax, ay = ay, az = az };
            Vector3 ext = Abs(ax) * half.x + Abs(ay) * half.y + Abs(az) * half.z;
            s.min = center - ext; s.max = center + ext;
            return s;
        }
        public static PhysicsShape Sphere(Transform t, Vector3 center, float radius)
        {
            Pose(t, out Vector3 pos, out Quaternion q, out Vector3 s);
            Vector3 c = pos + q * Vector3.Scale(s, center);
            s = Abs(s);
            return Capsule(c, c, radius * Math.Max(s.x, Math.Max(s.y, s.z)));
        }
        public static PhysicsShape Capsule(Transform t, Vector3 center, float radius, float height, int direction)
        {
            Pose(t, out Vector3 pos, out Quaternion q, out Vector3 sc);
            Vector3 c = pos + q * Vector3.Scale(sc, center), s = Abs(sc);
            float along = direction == 0 ? s.x : direction == 1 ? s.y : s.z;
            float across = direction == 0 ? Math.Max(s.y, s.z) : direction == 1 ? Math.Max(s.x, s.z) : Math.Max(s.x, s.y);
            float r = radius * across, half = Math.Max(height * along * 0.5f - r, 0f);
            Vector3 axis = q * (direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward);
            return Capsule(c - axis * half, c + axis * half, r);
        }
        public static PhysicsShape Capsule(Vector3 a, Vector3 b, float r)
        {
            var s = new PhysicsShape { a = a, b = b, r = r, c = (a + b) * 0.5f };
            Vector3 e = new Vector3(r, r, r);
            s.min = Vector3.Min(a, b) - e; s.max = Vector3.Max(a, b) + e;
            return s;
        }

        public Bounds bounds => new Bounds((min + max) * 0.5f, max - min);

        static Vector3 OnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a; float l = Vector3.Dot(ab, ab);
            return l < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
        }
        public Vector3 ClosestPoint(Vector3 p)
        {
            if (!box) { Vector3 s = OnSegment(p, a, b), d = p - s; return d.magnitude <= r ? p : s + d.normalized * r; }
            Vector3 o = p - c;
            return c + ax * Mathf.Clamp(Vector3.Dot(o, ax), -h.x, h.x) + ay * Mathf.Clamp(Vector3.Dot(o, ay), -h.y, h.y) + az * Mathf.Clamp(Vector3.Dot(o, az), -h.z, h.z);
        }
        /// <summary>Distance from p to the shape's surface (capsules: negative inside; boxes: 0 inside).</summary>
        public float Distance(Vector3 p) => box ? (p - ClosestPoint(p)).magnitude : (p - OnSegment(p, a, b)).magnitude - r;

        public bool AabbOverlaps(in PhysicsShape o) =>
            min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;

        public static bool Overlap(in PhysicsShape s1, in PhysicsShape s2)
        {
            if (!s1.AabbOverlaps(s2)) return false;
            if (s1.box && s2.box) return BoxesOverlap(s1, s2);
            PhysicsShape cap = s1.box ? s2 : s1, other = s1.box ? s1 : s2;
            // the distance to a convex shape along a segment is convex: ternary search its minimum
            float lo = 0f, hi = 1f;
            if ((cap.b - cap.a).sqrMagnitude > 1e-12f)
                for (int i = 0; i < 40; i++)
                {
                    float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                    if (other.Distance(Vector3.LerpUnclamped(cap.a, cap.b, m1)) < other.Distance(Vector3.LerpUnclamped(cap.a, cap.b, m2))) hi = m2; else lo = m1;
                }
            return other.Distance(Vector3.LerpUnclamped(cap.a, cap.b, (lo + hi) * 0.5f)) <= cap.r;
        }
        static bool BoxesOverlap(PhysicsShape p, PhysicsShape q)
        {
            Vector3[] pa = { p.ax, p.ay, p.az }, qa = { q.ax, q.ay, q.az };
            Vector3 d = q.c - p.c;
            bool Separated(Vector3 l)
            {
                if (l.sqrMagnitude < 1e-8f) return false;
                float rp = p.h.x * Math.Abs(Vector3.Dot(p.ax, l)) + p.h.y * Math.Abs(Vector3.Dot(p.ay, l)) + p.h.z * Math.Abs(Vector3.Dot(p.az, l));
                float rq = q.h.x * Math.Abs(Vector3.Dot(q.ax, l)) + q.h.y * Math.Abs(Vector3.Dot(q.ay, l)) + q.h.z * Math.Abs(Vector3.Dot(q.az, l));
                return Math.Abs(Vector3.Dot(d, l)) > rp + rq;
            }
            for (int i = 0; i < 3; i++)
            {
                if (Separated(pa[i]) || Separated(qa[i])) return false;
                for (int j = 0; j < 3; j++) if (Separated(Vector3.Cross(pa[i], qa[j]))) return false;
            }
            return true;
        }

        /// <summary>Casts a sphere of radius rad (0 = a ray) from o along the unit direction d. Shapes that already hold the origin are not hit, as in Unity.</summary>
        public bool Cast(Vector3 o, Vector3 d, float rad, out float t, out Vector3 n)
        {
            t = 0f; n = Vector3.zero;
            if (box)
            {
                Vector3 p = o - c;
                float tin = float.NegativeInfinity, tout = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    Vector3 axis = i == 0 ? ax : i == 1 ? ay : az;
                    // A sphere cast against a box tests the box grown by rad along each of its
                    // axes, which leaves its edges and corners square. Unity sweeps the true
                    // rounded shape, so this stub reports earlier hits and extra hits near edges
                    // and corners. For example, a radius-1 sphere whose centre passes 1.2 from a
                    // corner, out along the diagonal, hits here but misses in Unity. Such a hit
                    // also gets one face's axis as its normal, not the direction from the corner.
                    float he = (i == 0 ? h.x : i == 1 ? h.y : h.z) + rad, lo = Vector3.Dot(p, axis), ld = Vector3.Dot(d, axis);
                    if (Math.Abs(ld) < 1e-9f) { if (Math.Abs(lo) > he) return false; continue; }
                    float t1 = (-he - lo) / ld, t2 = (he - lo) / ld;
                    if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
                    if (t1 > tin) { tin = t1; n = axis * (ld > 0 ? -1f : 1f); }
                    if (t2 < tout) tout = t2;
                    if (tin > tout) return false;
                }
                if (tout < 0f || tin < -Eps) return false;
                t = Math.Max(tin, 0f);
                return true;
            }
            float R = r + rad;
            if ((o - OnSegment(o, a, b)).magnitude < R - Eps) return false;
            t = float.PositiveInfinity;
            Vector3 ab = b - a; float len = ab.magnitude;
            if (len > 1e-6f)
            {
                Vector3 u = ab / len, ao = o - a;
                Vector3 dp = d - u * Vector3.Dot(d, u), op = ao - u * Vector3.Dot(ao, u);
                float A = Vector3.Dot(dp, dp), B = 2f * Vector3.Dot(dp, op), C = Vector3.Dot(op, op) - R * R, disc = B * B - 4f * A * C;
                if (A > 1e-12f && disc >= 0f)
                {
                    float tc = (-B - (float)Math.Sqrt(disc)) / (2f * A), s = Vector3.Dot(ao + d * tc, u);
                    if (tc >= -Eps && s >= 0f && s <= len) t = tc;
                }
            }
            for (int k = 0; k < 2; k++)
            {
                Vector3 oc = o - (k == 0 ? a : b);
                float B = Vector3.Dot(oc, d), disc = B * B - (Vector3.Dot(oc, oc) - R * R);
                if (disc < 0f) continue;
                float ts = -B - (float)Math.Sqrt(disc);
                if (ts >= -Eps && ts < t) t = ts;
            }
            if (float.IsPositiveInfinity(t)) return false;
            t = Math.Max(t, 0f);
            Vector3 hp = o + d * t;
            n = (hp - OnSegment(hp, a, b)).normalized;
            return true;
        }
    }
}
