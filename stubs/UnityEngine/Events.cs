// Stand-in for UnityEngine.Events (engine, not rebuilt): UnityEvent keeps its listeners (host-added ones act as the scene's persistent calls).
using System;
using System.Collections.Generic;
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);
    public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }
    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> _calls = new List<Delegate>();
        protected void Add(Delegate d) { if (d != null) _calls.Add(d); }
        protected void Remove(Delegate d) { int i = _calls.LastIndexOf(d); if (i >= 0) _calls.RemoveAt(i); }
        public void RemoveAllListeners() => _calls.Clear();
        /// <summary>
        /// Always 0 here, whereas Unity counts the listeners set up in the Inspector; in this stub
        /// those calls are plain entries in _calls and show only in listenerCount.
        /// </summary>
        public int GetPersistentEventCount() => 0;
        public string GetPersistentMethodName(int index) => "";
        public Object GetPersistentTarget(int index) => null;
        /// <summary>
        /// Empty body: Unity would switch the persistent listener at index on or off.
        /// </summary>
        public void SetPersistentListenerState(int index, UnityEventCallState state) { }
        /// <summary>Number of listeners (for the host and tests).</summary>
        public int listenerCount => _calls.Count;
        protected void Fire(params object[] args)
        {
            foreach (var d in _calls.ToArray())
            {
                try { d.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
    [Serializable] public class UnityEvent : UnityEventBase { public void AddListener(UnityAction call) => Add(call); public void RemoveListener(UnityAction call) => Remove(call); public void Invoke() => Fire(); }
    [Serializable] public class UnityEvent<T0> : UnityEventBase { public void AddListener(UnityAction<T0> call) => Add(call); public void RemoveListener(UnityAction<T0> call) => Remove(call); public void Invoke(T0 a) => Fire(a); }
    [Serializable] public class UnityEvent<T0, T1> : UnityEventBase { public void AddListener(UnityAction<T0, T1> call) => Add(call); public void RemoveListener(UnityAction<T0, T1> call) => Remove(call); public void Invoke(T0 a, T1 b) => Fire(a, b); }
    [Serializable] public class UnityEvent<T0, T1, T2> : UnityEventBase { public void AddListener(UnityAction<T0, T1, T2> call) => Add(call); public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call); public void Invoke(T0 a, T1 b, T2 c) => Fire(a, b, c); }
}
