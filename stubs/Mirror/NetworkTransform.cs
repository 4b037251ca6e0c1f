// Stand-in for Mirror's NetworkTransform: in-process the server object is the client copy, so a teleport just moves the transform;
// clients in other processes get the teleport as an rpc (RemoteCalls, called here as the weaver would), positions follow through Net.
using UnityEngine;

namespace Mirror
{
    public class NetworkTransform : NetworkBehaviour
    {
        public bool syncPosition = true; // kept only: nothing to sync in-process

        [ClientRpc]
        public void RpcTeleport(Vector3 destination)
        {
            if (RemoteCalls.Intercept(this, nameof(RpcTeleport), new object[] { destination }) && !NetworkServer.active) return;
            transform.position = destination;
        }

        [ClientRpc]
        public void RpcTeleport(Vector3 destination, Quaternion rotation)
        {
            if (RemoteCalls.Intercept(this, nameof(RpcTeleport), new object[] { destination, rotation }) && !NetworkServer.active) return;
            transform.position = destination;
            transform.rotation = rotation;
        }
    }
}
