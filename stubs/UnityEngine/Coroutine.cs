// Stand-in for UnityEngine's coroutines and yield instructions (engine, not rebuilt): stepped by the player loop in EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
    /// <summary>
    /// Running coroutines sit in one static list, each with a stack so that a yielded IEnumerator
    /// (not a CustomYieldInstruction) runs inside its parent. Start steps a routine to its first
    /// yield at once. EngineHost's frame calls RunAll mid-frame and again at frame end, resuming
    /// each routine whose yielded value Ready accepts and stopping those whose owner is gone or
    /// inactive.
    /// </summary>
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float _seconds; public WaitForSeconds(float seconds) { _seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// WaitForFixedUpdate has no case in Ready, so it resumes like a null yield on the next frame,
    /// whereas Unity resumes it after the next fixed update.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float _until; public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; _until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < _until;
        public override void Reset() { _until = Time.realtimeSinceStartup + waitTime; }
    }
    public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> _p; public WaitUntil(Func<bool> predicate) { _p = predicate; } public override bool keepWaiting => !_p(); }
    public sealed class WaitWhile : CustomYieldInstruction { readonly Func<bool> _p; public WaitWhile(Func<bool> predicate) { _p = predicate; } public override bool keepWaiting => _p(); }

    public class AsyncOperation : YieldInstruction
    {
        internal bool _done; internal float _progress;
        public bool isDone => _done;
        public float progress => _done ? 1f : _progress;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed { add { if (_done) value(this); else _completed += value; } remove { _completed -= value; } }
        Action<AsyncOperation> _completed;
        internal void Complete() { if (_done) return; _done = true; _progress = 1f; var c = _completed; _completed = null; try { c?.Invoke(this); } catch (Exception e) { Debug.LogException(e); } }
    }
    public class ResourceRequest : AsyncOperation { internal Object _asset; public Object asset => _asset; }

    public sealed class Coroutine : YieldInstruction
    {
        static readonly List<Coroutine> _running = new List<Coroutine>();
        internal MonoBehaviour _owner; internal IEnumerator _root; internal string _method;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        object _wait; float _until; int _frame; internal bool _done;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!owner || !owner.gameObject.activeInHierarchy) { Debug.LogError($"Coroutine couldn't be started because the the game object '{(owner ? owner.name : "null")}' is inactive!"); return null; }
            var c = new Coroutine { _owner = owner, _root = routine, _method = method };
            c._stack.Push(routine);
            _running.Add(c);
            c.Advance();
            return c;
        }
        internal void Stop() { _done = true; _running.Remove(this); }
        internal static void StopWhere(Predicate<Coroutine> p) { foreach (var c in _running.ToArray()) if (p(c)) c.Stop(); }
        internal static void Clear() => _running.Clear();

        void Advance()
        {
            while (!_done)
            {
                if (_stack.Count == 0) { Stop(); return; }
                var top = _stack.Peek(); bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (_done) return;
                if (!moved) { _stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator e2 && !(y is CustomYieldInstruction)) { _stack.Push(e2); continue; }
                _wait = y; _frame = Time.frameCount;
                if (y is WaitForSeconds w) _until = Time.time + w._seconds;
                return;
            }
        }
        bool Ready(bool endOfFrame)
        {
            switch (_wait)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case var _ when endOfFrame || Time.frameCount <= _frame: return false;
                case WaitForSeconds _: return !endOfFrame && Time.time + 1e-5f >= _until && Time.frameCount > _frame;
                case CustomYieldInstruction cy: return !endOfFrame && !cy.keepWaiting;
                case Coroutine co: return !endOfFrame && co._done;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                default: return !endOfFrame && Time.frameCount > _frame;
            }
        }
        internal static void RunAll(bool endOfFrame)
        {
            foreach (var c in _running.ToArray())
            {
                if (c._done) continue;
                if (!c._owner || !c._owner.gameObject.activeInHierarchy) { c.Stop(); continue; }
                if (c.Ready(endOfFrame)) { c._wait = null; c.Advance(); }
            }
        }
    }
}
