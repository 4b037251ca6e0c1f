// Stand-in for Mirror's NetworkIdentity: netId, ownership and the spawn callbacks of its NetworkBehaviours, in-process; also finds SyncVar changes once per frame and calls their hooks.
// On a client in another process (Net) it is spawned from the server's spawn message.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        // Runtime state only: [NonSerialized] keeps Instantiate from copying it into a clone.
        [field: NonSerialized] public uint netId { get; internal set; }
        [field: NonSerialized] public bool isServer { get; internal set; }
        [field: NonSerialized] public bool isClient { get; internal set; }
        [field: NonSerialized] public bool isLocalPlayer { get; internal set; }
        [field: NonSerialized] public bool isOwned { get; internal set; }
        public bool isServerOnly => isServer && !isClient;
        public bool isClientOnly => isClient && !isServer;
        [field: NonSerialized] public NetworkConnectionToClient connectionToClient { get; internal set; }
        [NonSerialized] internal bool sceneObject;
        [NonSerialized] internal string assetId;  // the prefab's name, for clients in other processes
        internal NetworkBehaviour[] Behaviours => behaviours;

        [NonSerialized] NetworkBehaviour[] behaviours = new NetworkBehaviour[0];
        [NonSerialized] SyncVarSlot[] syncVars = new SyncVarSlot[0];

        internal bool IsSpawned => netId != 0 && (Net.IsRemoteClient ? Net.clientSpawned : NetworkServer.spawned).TryGetValue(netId, out NetworkIdentity found) && ReferenceEquals(found, this);

        internal void ServerSpawn(uint id, NetworkConnectionToClient owner, bool isSceneObject)
        {
            netId = id;
            // The clone's name without (Clone) serves as the asset id here; Mirror takes the asset
            // id from the prefab asset.
            if (!isSceneObject) assetId ??= name.Replace("(Clone)", "").Trim();
            NetworkServer.spawned[id] = this;
            isServer = true;
            sceneObject = isSceneObject;
            connectionToClient = owner;
            CollectBehaviours();
            foreach (NetworkBehaviour nb in behaviours) Call(nb.OnStartServer);
            if (NetworkClient.active) ClientStart();
            Net.ServerSpawned(this);
        }

        // A client in another process: the server's object is copied here.
        internal void ClientSpawnRemote(uint id)
        {
            netId = id;
            CollectBehaviours();
        }

        internal void ClientStartRemote(bool owned, bool local)
        {
            if (isClient) return;
            isClient = true;
            isOwned = owned;
            isLocalPlayer = local;
            foreach (NetworkBehaviour nb in behaviours) Call(nb.OnStartClient);
            if (isLocalPlayer) foreach (NetworkBehaviour nb in behaviours) Call(nb.OnStartLocalPlayer);
            if (isOwned) foreach (NetworkBehaviour nb in behaviours) Call(nb.OnStartAuthority);
        }

        // The host's local client sees the spawned object (the same object).
        internal void ClientStart()
        {
            isClient = true;
            isOwned = connectionToClient != null && connectionToClient == NetworkServer.localConnection;
            isLocalPlayer = ReferenceEquals(NetworkClient.localPlayer, this);
            foreach (NetworkBehaviour nb in behaviours) Call(nb.OnStartClient);
            if (isLocalPlayer) foreach (NetworkBehaviour nb in behaviours) Call(nb.OnStartLocalPlayer);
            if (isOwned) foreach (NetworkBehaviour nb in behaviours) Call(nb.OnStartAuthority);
        }

        internal void ClientStop()
        {
            if (!isClient) return;
            if (isOwned) foreach (NetworkBehaviour nb in behaviours) Call(nb.OnStopAuthority);
            if (isLocalPlayer) foreach (NetworkBehaviour nb in behaviours) Call(nb.OnStopLocalPlayer);
            foreach (NetworkBehaviour nb in behaviours) Call(nb.OnStopClient);
            isClient = isOwned = isLocalPlayer = false;
        }

        internal void GiveOwnership(NetworkConnectionToClient conn)
        {
            connectionToClient = conn;
            if (!isClient || conn != NetworkServer.localConnection) return;
            isOwned = true;
            isLocalPlayer = ReferenceEquals(NetworkClient.localPlayer, this);
            if (isLocalPlayer) foreach (NetworkBehaviour nb in behaviours) Call(nb.OnStartLocalPlayer);
            foreach (NetworkBehaviour nb in behaviours) Call(nb.OnStartAuthority);
        }

        internal void Unspawn()
        {
            if (Net.IsRemoteClient && IsSpawned)
            {
                Net.clientSpawned.Remove(netId);
                ClientStop();
                if (ReferenceEquals(NetworkClient.localPlayer, this)) NetworkClient.localPlayer = null;
                netId = 0;
                return;
            }
            if (!IsSpawned) return;
            Net.ServerUnspawned(this, !sceneObject);
            ClientStop();
            foreach (NetworkBehaviour nb in behaviours) Call(nb.OnStopServer);
            NetworkServer.spawned.Remove(netId);
            if (ReferenceEquals(NetworkClient.localPlayer, this)) NetworkClient.localPlayer = null;
            if (connectionToClient != null && ReferenceEquals(connectionToClient.identity, this)) connectionToClient.identity = null;
            netId = 0;
            isServer = false;
            connectionToClient = null;
        }

        void OnDestroy() => Unspawn();

        void CollectBehaviours()
        {
            var own = new List<NetworkBehaviour>();
            foreach (NetworkBehaviour nb in GetComponentsInChildren<NetworkBehaviour>(true))
                if (ReferenceEquals(nb.netIdentity, this)) own.Add(nb);
            behaviours = own.ToArray();
            var slots = new List<SyncVarSlot>();
            foreach (NetworkBehaviour nb in behaviours)
                foreach (var (field, hook) in HookedSyncVars(nb.GetType()))
                    slots.Add(new SyncVarSlot { behaviour = nb, field = field, hook = hook, last = field.GetValue(nb) });
            syncVars = slots.ToArray();
        }

        static void Call(Action callback)
        {
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // --- SyncVar hooks: compared with the last seen value once per frame (NetworkLoop), called on clients (the host included).
        class SyncVarSlot { public NetworkBehaviour behaviour; public FieldInfo field; public MethodInfo hook; public object last; }

        static readonly Dictionary<Type, List<(FieldInfo, MethodInfo)>> hookCache = new Dictionary<Type, List<(FieldInfo, MethodInfo)>>();

        static List<(FieldInfo, MethodInfo)> HookedSyncVars(Type type)
        {
            if (hookCache.TryGetValue(type, out var list)) return list;
            list = new List<(FieldInfo, MethodInfo)>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(flags))
                {
                    string hookName = field.GetCustomAttribute<SyncVarAttribute>()?.hook;
                    if (string.IsNullOrEmpty(hookName)) continue;
                    MethodInfo hook = null;
                    for (Type h = type; h != null && hook == null; h = h.BaseType)
                        hook = h.GetMethod(hookName, flags, null, new[] { field.FieldType, field.FieldType }, null);
                    if (hook != null) list.Add((field, hook));
                    else Debug.LogError($"[Mirror] SyncVar hook {type.Name}.{hookName}({field.FieldType.Name}, {field.FieldType.Name}) not found.");
                }
            hookCache[type] = list;
            return list;
        }

        /// <summary>
        /// Mirror runs a hook as the value changes, in the setter on the host or when a client
        /// applies an update. Here hooks run only at this poll. Starting from 0, setting 1 then 2
        /// in one frame gives a single call (0, 2), and 0 → 1 → 0 gives none.
        /// </summary>
        internal void PollSyncVars()
        {
            foreach (SyncVarSlot slot in syncVars)
            {
                if (slot.behaviour == null) continue;
                object now = slot.field.GetValue(slot.behaviour);
                if (Same(slot.last, now)) continue;
                object old = slot.last;
                slot.last = now;
                try { slot.hook.Invoke(slot.behaviour, new[] { old, now }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        static bool Same(object a, object b)
        {
            if (a == null || b == null) return a == null && b == null;
            return a is UnityEngine.Object ? ReferenceEquals(a, b) : a.Equals(b);
        }
    }
}
