// Stand-in for UnityEngine's Mathf (engine, not rebuilt): float helpers with Unity's semantics.
using System;
namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI, Infinity = float.PositiveInfinity, NegativeInfinity = float.NegativeInfinity, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI;
        public static readonly float Epsilon = float.Epsilon;
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Tan(float f) => (float)Math.Tan(f);
        public static float Asin(float f) => (float)Math.Asin(f);
        public static float Acos(float f) => (float)Math.Acos(f);
        public static float Atan(float f) => (float)Math.Atan(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int v) => Math.Abs(v);
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Min(params float[] v) { if (v.Length == 0) return 0; float m = v[0]; foreach (var f in v) if (f < m) m = f; return m; }
        public static int Min(int a, int b) => a < b ? a : b;
        public static int Min(params int[] v) { if (v.Length == 0) return 0; int m = v[0]; foreach (var f in v) if (f < m) m = f; return m; }
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Max(params float[] v) { if (v.Length == 0) return 0; float m = v[0]; foreach (var f in v) if (f > m) m = f; return m; }
        public static int Max(int a, int b) => a > b ? a : b;
        public static int Max(params int[] v) { if (v.Length == 0) return 0; int m = v[0]; foreach (var f in v) if (f > m) m = f; return m; }
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Exp(float p) => (float)Math.Exp(p);
        public static float Log(float f, float p) => (float)Math.Log(f, p);
        public static float Log(float f) => (float)Math.Log(f);
        public static float Log10(float f) => (float)Math.Log10(f);
        public static float Ceil(float f) => (float)Math.Ceiling(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Round(float f) => (float)Math.Round(f, MidpointRounding.ToEven);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => v < 0f ? 0f : v > 1f ? 1f : v;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
        public static float LerpAngle(float a, float b, float t) { float d = Repeat(b - a, 360f); if (d > 180f) d -= 360f; return a + d * Clamp01(t); }
        public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0f;
        public static float MoveTowards(float cur, float target, float maxDelta) => Math.Abs(target - cur) <= maxDelta ? target : cur + Sign(target - cur) * maxDelta;
        public static float MoveTowardsAngle(float cur, float target, float maxDelta) { float d = DeltaAngle(cur, target); if (-maxDelta < d && d < maxDelta) return target; return MoveTowards(cur, cur + d, maxDelta); }
        public static float SmoothStep(float from, float to, float t) { t = Clamp01(t); t = -2f * t * t * t + 3f * t * t; return to * t + from * (1f - t); }
        public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), 1.1754944E-38f * 8f);
        public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);
        public static float PingPong(float t, float length) { t = Repeat(t, length * 2f); return length - Math.Abs(t - length); }
        public static float DeltaAngle(float cur, float target) { float d = Repeat(target - cur, 360f); if (d > 180f) d -= 360f; return d; }
        public static bool IsPowerOfTwo(int v) => v > 0 && (v & (v - 1)) == 0;
        public static int NextPowerOfTwo(int v) { int p = 1; while (p < v) p <<= 1; return p; }
        public static float SmoothDamp(float cur, float target, ref float vel, float smoothTime) => SmoothDamp(cur, target, ref vel, smoothTime, float.PositiveInfinity, Time.deltaTime);
        public static float SmoothDamp(float cur, float target, ref float vel, float smoothTime, float maxSpeed) => SmoothDamp(cur, target, ref vel, smoothTime, maxSpeed, Time.deltaTime);
        public static float SmoothDamp(float cur, float target, ref float vel, float smoothTime, float maxSpeed, float dt)
        {
            smoothTime = Math.Max(0.0001f, smoothTime); float omega = 2f / smoothTime; float x = omega * dt;
            float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = cur - target; float orig = target; float maxChange = maxSpeed * smoothTime;
            change = Clamp(change, -maxChange, maxChange); target = cur - change;
            float temp = (vel + omega * change) * dt; vel = (vel - omega * temp) * exp;
            float output = target + (change + temp) * exp;
            if (orig - cur > 0f == output > orig) { output = orig; vel = (output - orig) / dt; }
            return output;
        }
        public static float SmoothDampAngle(float cur, float target, ref float vel, float smoothTime) => SmoothDampAngle(cur, target, ref vel, smoothTime, float.PositiveInfinity, Time.deltaTime);
        public static float SmoothDampAngle(float cur, float target, ref float vel, float smoothTime, float maxSpeed) => SmoothDampAngle(cur, target, ref vel, smoothTime, maxSpeed, Time.deltaTime);
        public static float SmoothDampAngle(float cur, float target, ref float vel, float smoothTime, float maxSpeed, float dt) => SmoothDamp(cur, cur + DeltaAngle(cur, target), ref vel, smoothTime, maxSpeed, dt);
        /// <summary>
        /// Values come from this stub's own hashed gradients, so they differ from Unity's at the
        /// same coordinates, and they are clamped to 0..1, while Unity's result may fall slightly
        /// outside that range.
        /// </summary>
        public static float PerlinNoise(float x, float y)
        {
            int xi = (int)Math.Floor(x), yi = (int)Math.Floor(y); float xf = x - xi, yf = y - yi;
            float u = xf * xf * (3 - 2 * xf), v = yf * yf * (3 - 2 * yf);
            float n00 = Grad(xi, yi, xf, yf), n10 = Grad(xi + 1, yi, xf - 1, yf), n01 = Grad(xi, yi + 1, xf, yf - 1), n11 = Grad(xi + 1, yi + 1, xf - 1, yf - 1);
            return Clamp01(0.5f + 0.5f * LerpUnclamped(LerpUnclamped(n00, n10, u), LerpUnclamped(n01, n11, u), v));
        }
        static float Grad(int x, int y, float dx, float dy) { int h = (x * 374761393 + y * 668265263) ^ 0x5bd1e995; h = (h ^ (h >> 13)) * 1274126177; float a = (h & 0xffff) / 65535f * 2f * PI; return (float)Math.Cos(a) * dx + (float)Math.Sin(a) * dy; }
    }
}
