// Stand-in for Mirror's NetworkTransform: in-process the server object is the client copy, so a teleport just moves the transform.
using UnityEngine;

namespace Mirror
{
    public class NetworkTransform : NetworkBehaviour
    {
        public bool syncPosition = true; // kept only: nothing to sync in-process

        [ClientRpc]
        public void RpcTeleport(Vector3 destination) => transform.position = destination;

        [ClientRpc]
        public void RpcTeleport(Vector3 destination, Quaternion rotation)
        {
            transform.position = destination;
            transform.rotation = rotation;
        }
    }
}
