// Stand-in for UnityEngine's Animator, AnimatorStateInfo, RuntimeAnimatorController, AnimationClip, AnimationEvent (engine, not rebuilt): parameters, layer weights and the state each Play/CrossFade asks for are kept; nothing animates. Playing a state whose clip (by name, in the controller's animationClips) has events calls them on the Animator's object at their times, as Unity's clips do, unless the layer plays another state first. Clip curves set with SetCurve on "m_Enabled" (a Behaviour's or Collider's) or "m_IsActive" (a GameObject's) are sampled each frame while their state plays, and return to their former values when the layer plays another state (write defaults).
using System.Collections.Generic;
using System.Reflection;
namespace UnityEngine
{
    /// <summary>animationClips is settable here: the host builds the controller the scene's Animator would hold.</summary>
    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips { get; set; } = new AnimationClip[0]; }
    public class AnimationClip : Object
    {
        public float length; public AnimationEvent[] events = new AnimationEvent[0];
        internal readonly List<(string path, System.Type type, string prop, AnimationCurve curve)> _curves = new List<(string, System.Type, string, AnimationCurve)>();
        public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve) => _curves.Add((relativePath, type, propertyName, curve));
    }
    public class AnimationEvent { public float time, floatParameter; public int intParameter; public string functionName, stringParameter = ""; public Object objectReferenceParameter; }

    public struct AnimatorStateInfo
    {
        internal string _name;
        public bool IsName(string name) => _name != null && (name == _name || name.EndsWith("." + _name));
    }

    public class Animator : Behaviour
    {
        Dictionary<int, object> _params = new Dictionary<int, object>();
        Dictionary<int, string> _states = new Dictionary<int, string>();
        Dictionary<int, float> _weights = new Dictionary<int, float>();

        public static int StringToHash(string name)
        {
            unchecked { uint h = 2166136261; foreach (char c in name) h = (h ^ c) * 16777619; return (int)h; }
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        T Get<T>(int id) { return _params.TryGetValue(id, out object v) && v is T t ? t : default; }
        void Set(int id, object v) => _params[id] = v;
        public void SetFloat(string name, float v) => Set(StringToHash(name), v);
        public void SetFloat(int id, float v) => Set(id, v);
        /// <summary>
        /// dampTime and deltaTime are ignored, so the parameter jumps straight to the new value. In
        /// Unity it moves toward that value over dampTime.
        /// </summary>
        public void SetFloat(string name, float v, float dampTime, float deltaTime) => SetFloat(name, v);
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        public void SetBool(string name, bool v) => Set(StringToHash(name), v);
        public void SetBool(int id, bool v) => Set(id, v);
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void SetInteger(string name, int v) => Set(StringToHash(name), v);
        public void SetInteger(int id, int v) => Set(id, v);
        public int GetInteger(string name) => Get<int>(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);
        // A trigger stays set until ResetTrigger (no state machine consumes it here).
        public void SetTrigger(string name) => Set(StringToHash(name), true);
        public void SetTrigger(int id) => Set(id, true);
        public void ResetTrigger(string name) => Set(StringToHash(name), false);
        public void ResetTrigger(int id) => Set(id, false);

        /// <summary>
        /// normalizedTime is never read, so events and curves always run from the clip's start.
        /// CrossFade and CrossFadeInFixedTime pass through here, so they switch states at once with
        /// no blend, and their transition durations are ignored.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            layer = layer < 0 ? 0 : layer;
            _states[layer] = stateName;
            _pending.RemoveAll(p => ReferenceEquals(p.a, this) && p.layer == layer);
            foreach (var clip in runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0])
                if (clip != null && clip.name == stateName)
                    foreach (var e in clip.events) _pending.Add((this, layer, Time.time + e.time, e));
            if (_clips.TryGetValue(layer, out var old)) { _clips.Remove(layer); Sample(old.clip, 0f, true); }
            foreach (var clip in runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0])
                if (clip != null && clip.name == stateName && clip._curves.Count > 0) { _clips[layer] = (clip, Time.time); if (!_animated.Contains(this)) _animated.Add(this); }
        }

        // Curves: what each layer's playing clip drives, sampled at the frame's end; the values they overwrote.
        readonly Dictionary<int, (AnimationClip clip, float start)> _clips = new Dictionary<int, (AnimationClip, float)>();
        readonly Dictionary<(Object, string), bool> _defaults = new Dictionary<(Object, string), bool>();
        static readonly List<Animator> _animated = new List<Animator>();
        void Sample(AnimationClip clip, float t, bool restore)
        {
            foreach (var (path, type, prop, curve) in clip._curves)
            {
                var tr = string.IsNullOrEmpty(path) ? transform : transform.Find(path);
                Object target = tr == null ? null : type == typeof(GameObject) ? tr.gameObject : (Object)tr.GetComponent(type);
                if (!target) continue;
                bool now = target is GameObject g ? g.activeSelf : target is Collider c ? c.enabled : ((Behaviour)target).enabled;
                if (!_defaults.ContainsKey((target, prop))) _defaults[(target, prop)] = now;
                bool v = restore ? _defaults[(target, prop)] : curve.Evaluate(t) >= 0.5f;
                if (v == now) continue;
                if (target is GameObject go) go.SetActive(v); else if (target is Collider col) col.enabled = v; else ((Behaviour)target).enabled = v;
            }
        }

        // Clip events due this frame run at the frame's end.
        static readonly List<(Animator a, int layer, float due, AnimationEvent e)> _pending = new List<(Animator, int, float, AnimationEvent)>();
        static Animator()
        {
            EngineHost.Resetting += () => { _pending.Clear(); _animated.Clear(); };
            EngineHost.FrameEnd += () =>
            {
                foreach (var p in _pending.FindAll(x => x.due <= Time.time + 1e-5f))
                {
                    _pending.Remove(p);
                    if (p.a && p.a.isActiveAndEnabled) Fire(p.a, p.e);
                }
                _animated.RemoveAll(a => !a);
                foreach (var a in _animated.ToArray())
                    if (a.isActiveAndEnabled) foreach (var kv in new List<KeyValuePair<int, (AnimationClip clip, float start)>>(a._clips)) a.Sample(kv.Value.clip, Time.time - kv.Value.start, false);
            };
        }
        static void Fire(Animator a, AnimationEvent e)
        {
            foreach (var mb in a.GetComponents<MonoBehaviour>())
            {
                var m = mb.GetType().GetMethod(e.functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m == null) continue;
                var ps = m.GetParameters();
                var t = ps.Length == 0 ? null : ps[0].ParameterType;
                object arg = t == typeof(float) ? e.floatParameter : t == typeof(int) ? e.intParameter : t == typeof(string) ? e.stringParameter : t == typeof(AnimationEvent) ? e : (object)e.objectReferenceParameter;
                try { m.Invoke(mb, t == null ? null : new[] { arg }); }
                catch (TargetInvocationException x) { Debug.LogException(x.InnerException ?? x); }
            }
        }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f) => Play(stateName, layer, normalizedTimeOffset);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Play(stateName, layer, 0f);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { _states.TryGetValue(layerIndex, out string n); return new AnimatorStateInfo { _name = n }; }
        public float GetLayerWeight(int layerIndex) { return _weights.TryGetValue(layerIndex, out float w) ? w : layerIndex == 0 ? 1f : 0f; }
        public void SetLayerWeight(int layerIndex, float weight) => _weights[layerIndex] = weight;
    }
}
