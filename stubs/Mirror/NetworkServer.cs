// Stand-in for Mirror's NetworkServer: in-process server with the host's local client (id 0, "localhost"); clients in other processes
// on this machine connect over TCP (Net, id 1.., "127.0.0.1").
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    public static class NetworkServer
    {
        public static bool active { get; internal set; }
        public static bool dontListen; // solo: no TCP listener
        public static NetworkConnectionToClient localConnection { get; internal set; }
        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
        static readonly Dictionary<Type, Action<NetworkConnectionToClient, object>> handlers = new Dictionary<Type, Action<NetworkConnectionToClient, object>>();
        static uint nextNetId = 1;

        /// <summary>
        /// requireAuthentication is ignored here, so the handler also runs for connections that
        /// have not authenticated, where Mirror drops such a connection; a handler already
        /// registered for the type is replaced without the warning Mirror logs.
        /// </summary>
        public static void RegisterHandler<T>(Action<NetworkConnectionToClient, T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
            => handlers[typeof(T)] = (conn, msg) => handler(conn, (T)msg);
        public static void ReplaceHandler<T>(Action<T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
            => RegisterHandler<T>((conn, msg) => handler(msg));
        public static bool UnregisterHandler<T>() where T : struct, NetworkMessage => handlers.Remove(typeof(T));
        public static void ClearHandlers() => handlers.Clear();

        internal static void Deliver(NetworkConnectionToClient conn, object message)
        {
            if (!active || !connections.ContainsValue(conn)) return;
            if (handlers.TryGetValue(message.GetType(), out var handler)) handler(conn, message);
            else Debug.LogWarning($"[Mirror] no server handler for {message.GetType().Name}.");
        }

        public static void SendToAll<T>(T message, int channelId = 0, bool sendToReadyOnly = false) where T : struct, NetworkMessage
        {
            foreach (NetworkConnectionToClient conn in new List<NetworkConnectionToClient>(connections.Values))
                if (!sendToReadyOnly || conn.isReady) conn.Send(message, channelId);
        }

        public static void SendToReady<T>(T message, int channelId = 0) where T : struct, NetworkMessage => SendToAll(message, channelId, true);

        public static void SetClientReady(NetworkConnectionToClient conn)
        {
            if (!conn.isReady && conn.peer != null) { conn.isReady = true; Net.SendAllSpawned(conn); }
            conn.isReady = true;
        }

        // Spawns every NetworkIdentity of the loaded scenes not spawned yet (inactive ones too; prefab templates registered
        // as playerPrefab or with NetworkClient.RegisterPrefab are skipped).
        public static bool SpawnObjects()
        {
            if (!active) return false;
            var found = new List<NetworkIdentity>();
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                if (!scene.isLoaded) continue;
                foreach (GameObject root in scene.GetRootGameObjects())
                    if (!IsPrefab(root)) found.AddRange(root.GetComponentsInChildren<NetworkIdentity>(true));
            }
            foreach (NetworkIdentity identity in found)
                if (identity != null && !identity.IsSpawned) identity.ServerSpawn(NextNetId(), null, true);
            return true;
        }

        static bool IsPrefab(GameObject root)
            => NetworkClient.prefabs.Contains(root) || (NetworkManager.singleton != null && NetworkManager.singleton.playerPrefab == root);

        internal static uint NextNetId() => nextNetId++;

        public static void Spawn(GameObject obj, NetworkConnectionToClient ownerConnection = null)
        {
            NetworkIdentity identity = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
            if (!active || identity == null) { Debug.LogWarning($"[Mirror] cannot spawn {obj}: server inactive or no NetworkIdentity."); return; }
            if (!identity.IsSpawned) identity.ServerSpawn(NextNetId(), ownerConnection, false);
        }

        public static bool AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            NetworkIdentity identity = player != null ? player.GetComponent<NetworkIdentity>() : null;
            if (conn == null || identity == null) { Debug.LogWarning("[Mirror] AddPlayerForConnection: no connection or NetworkIdentity."); return false; }
            conn.identity = identity;
            if (conn == localConnection) NetworkClient.localPlayer = identity;
            if (identity.IsSpawned) identity.GiveOwnership(conn);
            else Spawn(player, conn);
            return true;
        }

        // Unspawns without destroying (the host's client copy is the same object).
        public static void UnSpawn(GameObject obj)
        {
            NetworkIdentity identity = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
            if (identity != null) identity.Unspawn();
        }

        public static void Destroy(GameObject obj)
        {
            if (obj == null) return;
            UnSpawn(obj);
            UnityEngine.Object.Destroy(obj);
        }

        /// <summary>
        /// Only the player object is destroyed here; in Mirror every other object the connection
        /// owns is destroyed as well.
        /// </summary>
        public static void DestroyPlayerForConnection(NetworkConnectionToClient conn)
        {
            if (conn.identity != null) Destroy(conn.identity.gameObject);
            conn.identity = null;
        }

        internal static void AddConnection(NetworkConnectionToClient conn)
        {
            connections[conn.connectionId] = conn;
            if (NetworkManager.singleton != null) NetworkManager.singleton.OnServerConnect(conn);
        }

        internal static void RemoveConnection(NetworkConnectionToClient conn)
        {
            if (!connections.Remove(conn.connectionId)) return;
            conn.peer?.Close();
            if (conn == localConnection) localConnection = null;
            if (NetworkManager.singleton != null) NetworkManager.singleton.OnServerDisconnect(conn);
            else DestroyPlayerForConnection(conn);
        }

        // Scene objects are unspawned and left in place; spawned prefab instances are destroyed.
        internal static void Shutdown()
        {
            foreach (NetworkConnectionToClient conn in new List<NetworkConnectionToClient>(connections.Values)) RemoveConnection(conn);
            foreach (NetworkIdentity identity in new List<NetworkIdentity>(spawned.Values))
            {
                if (identity == null) continue;
                bool sceneObject = identity.sceneObject;
                identity.Unspawn();
                if (!sceneObject) UnityEngine.Object.Destroy(identity.gameObject);
            }
            spawned.Clear();
            connections.Clear();
            handlers.Clear();
            localConnection = null;
            active = false;
            dontListen = false;
            Net.StopListening();
        }

        internal static void ResetStatics()
        {
            spawned.Clear(); connections.Clear(); handlers.Clear();
            localConnection = null; active = false; dontListen = false; nextNetId = 1;
        }
    }
}
