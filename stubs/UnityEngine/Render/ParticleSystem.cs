// Stand-in for UnityEngine's ParticleSystem and the modules the scripts touch (engine, not rebuilt): Play/Stop state and module values are kept; no particle is simulated.
using System.Collections.Generic;
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }

    public struct MinMaxCurve
    {
        public float constant;
        public MinMaxCurve(float c) { constant = c; }
        public static implicit operator MinMaxCurve(float c) => new MinMaxCurve(c);
    }

    public struct MinMaxGradient
    {
        public Color color;
        public MinMaxGradient(Color c) { color = c; }
        public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
    }

    public class ParticleSystem : Component
    {
        // The module values live here; the module structs write through to their system, as in Unity.
        class State
        {
            public MinMaxGradient startColor = new MinMaxGradient(Color.white);
            public MinMaxCurve startSize = 1f, startLifetime = 5f, rateOverTime = 10f;
            public float duration = 5f;
            public bool loop = true, playOnAwake = true, emissionEnabled = true;
            public ParticleSystemStopAction stopAction;
            public List<ParticleSystem> subs = new List<ParticleSystem>();
        }
        State _s = new State();
        bool _playing;
        /// <summary>
        /// In Unity, isPlaying stays true after Stop until the last particle dies, and only
        /// isEmitting turns false at once; here both read one flag that Stop clears immediately.
        /// </summary>
        public bool isPlaying => _playing;
        public bool isEmitting => _playing;
        public int emitCount { get; private set; }   // total of Emit calls, for tests
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public SubEmittersModule subEmitters => new SubEmittersModule(this);

        IEnumerable<ParticleSystem> Family(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play(bool withChildren = true) { foreach (var p in Family(withChildren)) p._playing = true; }
        /// <summary>
        /// stopBehavior is ignored: no particles are kept, so StopEmittingAndClear and StopEmitting
        /// end the same way.
        /// </summary>
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var p in Family(withChildren)) p._playing = false;
            // No particles live on here, so the stop action follows at once.
            if (_s.stopAction == ParticleSystemStopAction.Disable) gameObject.SetActive(false);
            else if (_s.stopAction == ParticleSystemStopAction.Destroy) Destroy(gameObject);
        }
        public void Clear(bool withChildren = true) { }
        public void Emit(int count) => emitCount += count;

        public struct MainModule
        {
            readonly ParticleSystem _p;
            internal MainModule(ParticleSystem p) { _p = p; }
            public MinMaxGradient startColor { get => _p._s.startColor; set => _p._s.startColor = value; }
            public MinMaxCurve startSize { get => _p._s.startSize; set => _p._s.startSize = value; }
            public MinMaxCurve startLifetime { get => _p._s.startLifetime; set => _p._s.startLifetime = value; }
            public float duration { get => _p._s.duration; set => _p._s.duration = value; }
            public bool loop { get => _p._s.loop; set => _p._s.loop = value; }
            public bool playOnAwake { get => _p._s.playOnAwake; set => _p._s.playOnAwake = value; }
            public ParticleSystemStopAction stopAction { get => _p._s.stopAction; set => _p._s.stopAction = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem _p;
            internal EmissionModule(ParticleSystem p) { _p = p; }
            public bool enabled { get => _p._s.emissionEnabled; set => _p._s.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => _p._s.rateOverTime; set => _p._s.rateOverTime = value; }
        }

        public struct SubEmittersModule
        {
            readonly ParticleSystem _p;
            internal SubEmittersModule(ParticleSystem p) { _p = p; }
            // A prefab built by the host may have none: a blank child system stands in, as a placeholder would.
            public ParticleSystem GetSubEmitterSystem(int index)
            {
                while (_p._s.subs.Count <= index)
                {
                    var go = new GameObject("SubEmitter");
                    go.transform.SetParent(_p.transform, false);
                    _p._s.subs.Add(go.AddComponent<ParticleSystem>());
                }
                return _p._s.subs[index];
            }
        }
    }
}
