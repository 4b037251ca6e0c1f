// Stand-in for Mirror's NetworkManager: starts/stops the in-process server and the host's local client with Mirror's callbacks; a client to another process fails to connect (for now).
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton { get; internal set; }

        // Off: the game reloads its main scene (with this object) when a session stops.
        public bool dontDestroyOnLoad = false;
        public string networkAddress = "localhost";
        public int maxConnections = 100;
        public GameObject playerPrefab;

        public bool isNetworkActive => NetworkServer.active || NetworkClient.active;

        public virtual void Awake()
        {
            singleton = this;
            if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
        }

        public void StartServer()
        {
            if (NetworkServer.active) return;
            NetworkLoop.Hook();
            NetworkServer.active = true;
            OnStartServer();
            NetworkServer.SpawnObjects();
        }

        // This process is the server and its own local client: connection 0, "localhost".
        public void StartHost()
        {
            if (NetworkServer.active || NetworkClient.active) return;
            StartServer();
            NetworkServer.localConnection = new NetworkConnectionToClient(0, "localhost");
            NetworkClient.StartLocal();
            NetworkServer.AddConnection(NetworkServer.localConnection);
            OnStartClient();
            foreach (NetworkIdentity identity in new List<NetworkIdentity>(NetworkServer.spawned.Values))
                if (identity != null && !identity.isClient) identity.ClientStart();
            OnClientConnect();
        }

        // No other process is reachable yet: the attempt fails at the end of this frame (NetworkLoop).
        public void StartClient()
        {
            if (NetworkClient.active) return;
            NetworkLoop.Hook();
            NetworkClient.active = true;
            NetworkClient.isConnecting = true;
            OnStartClient();
        }

        public void StopHost()
        {
            StopClient();
            StopServer();
        }

        public void StopClient()
        {
            if (!NetworkClient.active) return;
            if (NetworkServer.localConnection != null) NetworkServer.RemoveConnection(NetworkServer.localConnection);
            foreach (NetworkIdentity identity in new List<NetworkIdentity>(NetworkServer.spawned.Values))
                if (identity != null) identity.ClientStop();
            OnStopClient();
            NetworkClient.Shutdown();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            NetworkServer.Shutdown();
        }

        // Host: the local client shares the server's scenes, so a scene message needs nothing loaded or unloaded.
        internal void OnClientSceneMessage(SceneMessage message)
        {
            if (NetworkServer.active) return;
            Debug.LogWarning($"[Mirror] scene message {message.sceneOperation} {message.sceneName} on a remote client is not supported yet.");
        }

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnServerConnect(NetworkConnectionToClient conn) { }
        public virtual void OnServerDisconnect(NetworkConnectionToClient conn) => NetworkServer.DestroyPlayerForConnection(conn);
        public virtual void OnClientConnect() { if (!NetworkClient.ready) NetworkClient.Ready(); }
        public virtual void OnClientDisconnect() => StopClient();
    }
}
