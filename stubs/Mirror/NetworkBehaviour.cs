// Stand-in for Mirror's NetworkBehaviour: state read from the object's NetworkIdentity (on itself or a parent); the OnStart*/OnStop* callbacks are called by it in-process.
using UnityEngine;

namespace Mirror
{
    public class NetworkBehaviour : MonoBehaviour
    {
        [System.NonSerialized] NetworkIdentity _cachedNetIdentity;

        public NetworkIdentity netIdentity
        {
            get
            {
                if (_cachedNetIdentity == null)
                    for (Transform t = transform; t != null && _cachedNetIdentity == null; t = t.parent)
                        _cachedNetIdentity = t.GetComponent<NetworkIdentity>();
                return _cachedNetIdentity;
            }
        }

        /// <summary>
        /// A behaviour with no NetworkIdentity on itself or a parent reads here as not server, not
        /// client, not owned, netId 0 and no connection, whereas Mirror's accessors expect the
        /// identity to exist.
        /// </summary>
        public bool isServer { get { NetworkIdentity id = netIdentity; return id != null && id.isServer; } }
        public bool isClient { get { NetworkIdentity id = netIdentity; return id != null && id.isClient; } }
        public bool isLocalPlayer { get { NetworkIdentity id = netIdentity; return id != null && id.isLocalPlayer; } }
        public bool isOwned { get { NetworkIdentity id = netIdentity; return id != null && id.isOwned; } }
        public bool hasAuthority => isOwned;
        public bool isServerOnly => isServer && !isClient;
        public bool isClientOnly => isClient && !isServer;
        public uint netId { get { NetworkIdentity id = netIdentity; return id != null ? id.netId : 0; } }
        public NetworkConnectionToClient connectionToClient { get { NetworkIdentity id = netIdentity; return id != null ? id.connectionToClient : null; } }

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStopLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStopAuthority() { }
    }
}
