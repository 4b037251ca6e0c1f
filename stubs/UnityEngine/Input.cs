// Stand-in for UnityEngine.Input (engine, not rebuilt): answers from keys, buttons and axes the host or a test presses.
using System;
using System.Collections.Generic;
namespace UnityEngine
{
    public struct Touch { public Vector2 position; public int fingerId; }
    public static class Input
    {
        static readonly HashSet<string> _held = new HashSet<string>(), _down = new HashSet<string>(), _up = new HashSet<string>(), _pressQ = new HashSet<string>(), _releaseQ = new HashSet<string>();
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        static string _pendingString = "";
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static string inputString { get; private set; } = "";
        /// <summary>
        /// This stub always reports a mouse present, no touch support and zero touches, whatever
        /// the device; Unity reports the actual hardware.
        /// </summary>
        public static bool mousePresent => true;
        public static int touchCount => 0;
        public static bool touchSupported => false;
        public static Touch GetTouch(int i) => default;
        public static string compositionString => "";
        public static IMECompositionMode imeCompositionMode { get; set; }

        // host/test side
        public static void Press(KeyCode key) => PressButton(key.ToString());
        public static void Release(KeyCode key) => ReleaseButton(key.ToString());
        public static void PressButton(string name) { _pressQ.Add(name); _releaseQ.Remove(name); }
        public static void ReleaseButton(string name) { _releaseQ.Add(name); }
        public static void SetAxis(string name, float value) { _axes[name] = value; }
        public static void TypeString(string s) { _pendingString += s; }
        internal static void BeginFrame()
        {
            _down.Clear(); _up.Clear();
            foreach (var k in _pressQ) { if (!_held.Contains(k)) _down.Add(k); _held.Add(k); }
            foreach (var k in _releaseQ) if (_held.Remove(k)) _up.Add(k);
            _pressQ.Clear(); _releaseQ.Clear();
            inputString = _pendingString; _pendingString = "";
        }
        internal static void Reset() { _held.Clear(); _down.Clear(); _up.Clear(); _pressQ.Clear(); _releaseQ.Clear(); _axes.Clear(); mousePosition = default; mouseScrollDelta = default; inputString = _pendingString = ""; }

        public static bool GetKey(KeyCode key) => _held.Contains(key.ToString());
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key.ToString());
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key.ToString());
        public static bool GetKey(string name) => _held.Contains(Norm(name));
        public static bool GetKeyDown(string name) => _down.Contains(Norm(name));
        public static bool GetKeyUp(string name) => _up.Contains(Norm(name));
        static string Norm(string n) { if (n.Length == 1 && char.IsLetter(n[0])) return n.ToUpperInvariant(); if (n.Length == 1 && char.IsDigit(n[0])) return "Alpha" + n; return Enum.TryParse<KeyCode>(n.Replace(" ", ""), true, out var k) ? k.ToString() : n; }
        public static bool GetButton(string name) => _held.Contains(name) || GetAxisRaw(name) != 0f;
        public static bool GetButtonDown(string name) => _down.Contains(name);
        public static bool GetButtonUp(string name) => _up.Contains(name);
        public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
        public static float GetAxis(string name) => _axes.TryGetValue(name, out var v) ? v : 0f;
        /// <summary>
        /// This stub gives only the sign of the value set by SetAxis (0.3 gives 1, -0.2 gives -1),
        /// and 0 for an axis never set; Unity returns the unsmoothed value itself, which for an
        /// analog axis can lie between -1 and 1, and throws ArgumentException for an axis name not
        /// set up.
        /// </summary>
        public static float GetAxisRaw(string name) => _axes.TryGetValue(name, out var v) ? (v > 0 ? 1f : v < 0 ? -1f : 0f) : 0f;
        public static bool anyKey => _held.Count > 0;
        public static bool anyKeyDown => _down.Count > 0;
        public static void ResetInputAxes() { _axes.Clear(); }
    }
    public enum IMECompositionMode { Auto, On, Off }
}
