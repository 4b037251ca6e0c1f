// Stand-in for UnityEngine's Color/Color32/Gradient (engine, not rebuilt): plain value types.
using System;
namespace UnityEngine
{
    /// <summary>
    /// Plain float and byte colors with the usual operators, HSV conversion and a keyed gradient;
    /// values are never clamped, except Lerp's t and the conversion to Color32.
    /// </summary>
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public static Color red => new Color(1, 0, 0, 1);
        public static Color green => new Color(0, 1, 0, 1);
        public static Color blue => new Color(0, 0, 1, 1);
        public static Color white => new Color(1, 1, 1, 1);
        public static Color black => new Color(0, 0, 0, 1);
        public static Color yellow => new Color(1, 0.92156863f, 0.015686275f, 1);
        public static Color cyan => new Color(0, 1, 1, 1);
        public static Color magenta => new Color(1, 0, 1, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
        public static Color grey => gray;
        public static Color clear => new Color(0, 0, 0, 0);
        public float grayscale => 0.299f * r + 0.587f * g + 0.114f * b;
        public float maxColorComponent => Math.Max(r, Math.Max(g, b));
        /// <summary>
        /// Both linear and gamma return the color unchanged here, while Unity converts between
        /// gamma and linear space.
        /// </summary>
        public Color linear => this;
        public Color gamma => this;
        /// <summary>
        /// Any index other than 0, 1 or 2 reads or writes alpha here, where Unity throws for an
        /// index outside 0 to 3.
        /// </summary>
        public float this[int i] { get => i == 0 ? r : i == 1 ? g : i == 2 ? b : a; set { if (i == 0) r = value; else if (i == 1) g = value; else if (i == 2) b = value; else a = value; } }
        public static Color Lerp(Color x, Color y, float t) { t = Mathf.Clamp01(t); return LerpUnclamped(x, y, t); }
        public static Color LerpUnclamped(Color x, Color y, float t) => new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        public static Color HSVToRGB(float H, float S, float V) => HSVToRGB(H, S, V, true);
        /// <summary>
        /// hdr is ignored, so the result is never clamped to 0..1 even when it is false, as Unity
        /// would clamp it.
        /// </summary>
        public static Color HSVToRGB(float H, float S, float V, bool hdr)
        {
            if (S == 0f) return new Color(V, V, V);
            float h = (H - (float)Math.Floor(H)) * 6f; int i = (int)Math.Floor(h); float f = h - i;
            float p = V * (1 - S), q = V * (1 - S * f), t = V * (1 - S * (1 - f));
            switch (i % 6) { case 0: return new Color(V, t, p); case 1: return new Color(q, V, p); case 2: return new Color(p, V, t); case 3: return new Color(p, q, V); case 4: return new Color(t, p, V); default: return new Color(V, p, q); }
        }
        public static void RGBToHSV(Color c, out float H, out float S, out float V)
        {
            float max = Math.Max(c.r, Math.Max(c.g, c.b)), min = Math.Min(c.r, Math.Min(c.g, c.b)), d = max - min;
            V = max; S = max > 0 ? d / max : 0; H = 0;
            if (d > 0) { if (max == c.r) H = (c.g - c.b) / d; else if (max == c.g) H = 2 + (c.b - c.r) / d; else H = 4 + (c.r - c.g) / d; H /= 6f; if (H < 0) H += 1f; }
        }
        public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
        public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
        public static Color operator *(Color x, Color y) => new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);
        public static Color operator *(Color x, float d) => new Color(x.r * d, x.g * d, x.b * d, x.a * d);
        public static Color operator *(float d, Color x) => x * d;
        public static Color operator /(Color x, float d) => new Color(x.r / d, x.g / d, x.b / d, x.a / d);
        public static bool operator ==(Color x, Color y) => ((Vector4)x) == ((Vector4)y);
        public static bool operator !=(Color x, Color y) => !(x == y);
        public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
        public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);
        public bool Equals(Color o) => r == o.r && g == o.g && b == o.b && a == o.a;
        public override bool Equals(object o) => o is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    [Serializable]
    public struct Color32 : IEquatable<Color32>
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        public static implicit operator Color32(Color c) => new Color32(B(c.r), B(c.g), B(c.b), B(c.a));
        static byte B(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);
        public static Color32 Lerp(Color32 x, Color32 y, float t) => Color.Lerp(x, y, t);
        public bool Equals(Color32 o) => r == o.r && g == o.g && b == o.b && a == o.a;
        public override bool Equals(object o) => o is Color32 c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    [Serializable] public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color col, float time) { color = col; this.time = time; } }
    [Serializable] public struct GradientAlphaKey { public float alpha; public float time; public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; } }
    public enum GradientMode { Blend, Fixed }
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
        public GradientMode mode;
        public void SetKeys(GradientColorKey[] c, GradientAlphaKey[] a) { colorKeys = c; alphaKeys = a; }
        public Color Evaluate(float t)
        {
            Color c = Color.white; float al = 1f;
            if (colorKeys.Length > 0) { c = colorKeys[0].color; for (int i = 0; i < colorKeys.Length; i++) { if (t >= colorKeys[i].time) c = colorKeys[i].color; if (i + 1 < colorKeys.Length && t >= colorKeys[i].time && t < colorKeys[i + 1].time && mode == GradientMode.Blend) { c = Color.Lerp(colorKeys[i].color, colorKeys[i + 1].color, (t - colorKeys[i].time) / Math.Max(1e-6f, colorKeys[i + 1].time - colorKeys[i].time)); break; } } }
            if (alphaKeys.Length > 0) { al = alphaKeys[0].alpha; for (int i = 0; i < alphaKeys.Length; i++) { if (t >= alphaKeys[i].time) al = alphaKeys[i].alpha; if (i + 1 < alphaKeys.Length && t >= alphaKeys[i].time && t < alphaKeys[i + 1].time && mode == GradientMode.Blend) { al = Mathf.Lerp(alphaKeys[i].alpha, alphaKeys[i + 1].alpha, (t - alphaKeys[i].time) / Math.Max(1e-6f, alphaKeys[i + 1].time - alphaKeys[i].time)); break; } } }
            c.a = al; return c;
        }
    }
}
