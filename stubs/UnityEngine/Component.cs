// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (engine, not rebuilt): component access, enabled, Invoke*, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
    /// <summary>
    /// Component hands its lookups, tag and messages to its GameObject. Behaviour passes enabled
    /// changes to EngineHost, which sends OnEnable and OnDisable to MonoBehaviours. MonoBehaviour's
    /// Invoke and coroutine calls are kept by EngineHost and Coroutine and run from the host's
    /// frame loop.
    /// </summary>
    public class Component : Object
    {
        internal GameObject _go;
        public GameObject gameObject => _go;
        public Transform transform => _go?._transform;
        public string tag { get => _go.tag; set => _go.tag = value; }
        public bool CompareTag(string t) => _go.CompareTag(t);
        public T GetComponent<T>() => _go.GetComponent<T>();
        public Component GetComponent(Type type) => _go.GetComponent(type);
        public Component GetComponent(string type) => _go.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => _go.TryGetComponent(out component);
        public bool TryGetComponent(Type type, out Component component) => _go.TryGetComponent(type, out component);
        public T[] GetComponents<T>() => _go.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => _go.GetComponents(results);
        public Component[] GetComponents(Type type) => _go.GetComponents(type);
        public T GetComponentInChildren<T>() => _go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => _go.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => _go.GetComponentInChildren(type);
        public Component GetComponentInChildren(Type type, bool includeInactive) => _go.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => _go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _go.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => _go.GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => _go.GetComponentsInChildren(includeInactive, results);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => _go.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => _go.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => _go.GetComponentInParent<T>(includeInactive);
        public Component GetComponentInParent(Type type) => _go.GetComponentInParent(type);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => _go.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName) => _go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => _go.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => _go.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => _go.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => _go.BroadcastMessage(methodName, parameter, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => _go.SendMessageUpwards(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled { get => _enabled; set { if (_enabled == value) return; _enabled = value; if (_go != null) EngineHost.RefreshComponent(this); } }
        public bool isActiveAndEnabled => _enabled && _go != null && _go.activeInHierarchy && !_destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _enableCalled, _started;
        public bool useGUILayout { get; set; } = true;
        public static void print(object message) => Debug.Log(message);

        public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineHost.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => EngineHost.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => EngineHost.CancelInvokes(this, methodName);
        public bool IsInvoking() => EngineHost.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => EngineHost.IsInvoking(this, methodName);

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = EngineHost.FindMethod(GetType(), methodName, value);
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
            var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Coroutine.Start(this, e, methodName);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) => Coroutine.StopWhere(c => c._owner == this && c._root == routine);
        public void StopCoroutine(string methodName) => Coroutine.StopWhere(c => c._owner == this && c._method == methodName);
        public void StopAllCoroutines() => Coroutine.StopWhere(c => c._owner == this);
    }
}
