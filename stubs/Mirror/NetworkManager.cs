// Stand-in for Mirror's NetworkManager: starts/stops the server and the host's local client with Mirror's callbacks; the server listens on
// the transport's port and a client connects to a server in another process on this machine (Net).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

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
            Net.Listen();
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

        // Connects to networkAddress on this machine; polled at each frame end (NetworkLoop), a failure ends in OnClientDisconnect.
        public void StartClient()
        {
            if (NetworkClient.active) return;
            NetworkLoop.Hook();
            NetworkClient.active = true;
            NetworkClient.isConnecting = true;
            OnStartClient();
            Net.Connect(networkAddress);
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
            bool remote = Net.IsRemoteClient;
            OnStopClient();
            if (remote) NetworkClient.DestroyAllClientObjects();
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
            Scene scene = SceneManager.GetSceneByName(message.sceneName);
            if (message.sceneOperation == SceneOperation.UnloadAdditive)
            {
                if (scene.IsValid()) { Net.ClientUnloadedScene(scene.name); SceneManager.UnloadSceneAsync(scene); }
            }
            else if (message.sceneOperation == SceneOperation.LoadAdditive) { if (!scene.IsValid() || !scene.isLoaded) SceneManager.LoadSceneAsync(message.sceneName, LoadSceneMode.Additive); }
            else SceneManager.LoadScene(message.sceneName);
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
