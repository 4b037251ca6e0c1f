// Stand-in for Mirror's NetworkClient: in-process the client is the host's local client (shares the server's objects); a client of a server
// in another process on this machine connects over TCP (Net) and gets copies of the server's objects; other addresses fail to connect.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    public static class NetworkClient
    {
        public static bool active { get; internal set; }
        public static bool isConnected { get; internal set; }
        public static bool isConnecting { get; internal set; }
        public static bool ready { get; internal set; }
        public static NetworkConnection connection { get; internal set; }
        public static NetworkIdentity localPlayer { get; internal set; }
        static readonly Dictionary<Type, Action<object>> handlers = new Dictionary<Type, Action<object>>();
        internal static readonly HashSet<GameObject> prefabs = new HashSet<GameObject>();

        /// <summary>
        /// requireAuthentication is ignored in this stub.
        /// </summary>
        public static void RegisterHandler<T>(Action<T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
            => handlers[typeof(T)] = msg => handler((T)msg);
        public static void ReplaceHandler<T>(Action<T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
            => RegisterHandler(handler);
        public static bool UnregisterHandler<T>() where T : struct, NetworkMessage => handlers.Remove(typeof(T));

        internal static void Deliver(object message)
        {
            if (!isConnected) return;
            if (handlers.TryGetValue(message.GetType(), out var handler)) handler(message);
            else Debug.LogWarning($"[Mirror] no client handler for {message.GetType().Name}.");
        }

        public static void Send<T>(T message, int channelId = 0) where T : struct, NetworkMessage
        {
            if (connection != null && isConnected) connection.Send(message, channelId);
            else Debug.LogWarning($"[Mirror] {typeof(T).Name} sent while not connected.");
        }

        public static bool Ready()
        {
            if (ready || connection == null || !isConnected) return false;
            ready = true;
            connection.isReady = true;
            Net.SendReady();
            if (NetworkServer.localConnection != null) NetworkServer.SetClientReady(NetworkServer.localConnection);
            return true;
        }

        // Prefabs are known so that NetworkServer.SpawnObjects never spawns a template; in-process no spawn handlers are needed.
        public static void RegisterPrefab(GameObject prefab)
        {
            if (prefab != null) prefabs.Add(prefab);
            else Debug.LogError("[Mirror] RegisterPrefab: prefab is null.");
        }

        /// <summary>
        /// Does nothing in this stub, so registered prefabs remain; Mirror's ClearSpawners empties
        /// its registered prefabs and spawn handlers.
        /// </summary>
        public static void ClearSpawners() { }

        /// <summary>
        /// Matches prefabs by name, checking the player prefab first; Mirror keys prefabs by an
        /// asset id taken from the prefab asset, not by its name.
        /// </summary>
        internal static GameObject PrefabByAssetId(string assetId)
        {
            GameObject player = NetworkManager.singleton != null ? NetworkManager.singleton.playerPrefab : null;
            if (player != null && player.name == assetId) return player;
            foreach (GameObject prefab in prefabs) if (prefab != null && prefab.name == assetId) return prefab;
            return null;
        }

        // On a host the objects are the server's: its shutdown unspawns and destroys them. A remote client destroys its copies.
        public static void DestroyAllClientObjects()
        {
            foreach (NetworkIdentity identity in new List<NetworkIdentity>(Net.clientSpawned.Values))
                if (identity != null) { identity.ClientStop(); if (!identity.sceneObject) UnityEngine.Object.Destroy(identity.gameObject); }
            Net.clientSpawned.Clear();
        }

        // The TCP link to the server is up: Mirror's connect callback.
        internal static void OnRemoteConnected()
        {
            isConnecting = false;
            isConnected = true;
            connection = new NetworkConnectionToServer();
            RegisterHandler<SceneMessage>(msg => { if (NetworkManager.singleton != null) NetworkManager.singleton.OnClientSceneMessage(msg); });
            if (NetworkManager.singleton != null) NetworkManager.singleton.OnClientConnect();
        }

        public static void Disconnect()
        {
            if (!active) return;
            if (NetworkManager.singleton != null) NetworkManager.singleton.StopClient();
            else Shutdown();
        }

        internal static void StartLocal()
        {
            active = isConnected = true;
            isConnecting = ready = false;
            connection = new NetworkConnectionToServer();
            RegisterHandler<SceneMessage>(msg => { if (NetworkManager.singleton != null) NetworkManager.singleton.OnClientSceneMessage(msg); });
        }

        internal static void Shutdown()
        {
            Net.CloseClient();
            active = isConnected = isConnecting = ready = false;
            connection = null;
            localPlayer = null;
            handlers.Clear();
        }

        internal static void ResetStatics()
        {
            Shutdown();
            prefabs.Clear();
        }
    }
}
