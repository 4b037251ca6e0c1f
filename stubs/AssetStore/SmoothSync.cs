// Stand-in for Smooth Sync's Mirror parts SmoothSyncMirror and NetworkStateMirror (asset store, not rebuilt): the message type and the static handler the game's SmoothControllerMirror registers; states are not interpolated.
using Mirror;
using UnityEngine;

namespace Smooth
{
    public struct NetworkStateMirror : NetworkMessage { }

    public class SmoothSyncMirror : MonoBehaviour
    {
        public static void HandleSync(NetworkStateMirror msg) { }
        public static void HandleSync(NetworkConnectionToClient conn, NetworkStateMirror msg) { }
    }
}
