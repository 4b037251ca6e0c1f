/*
 * Registers SmoothSyncMirror.HandleSync as the server and client handler for NetworkStateMirror
 * messages once Mirror networking starts, and clears the static flag when both stop so the next
 * session registers again.
 */
using UnityEngine;
using Mirror;

namespace Smooth
{
    public class MsgType
    {
        public static short SmoothSyncFromServerToNonOwners = 32765;
        public static short SmoothSyncFromOwnerToServer = 32766;
    }
    
    public class SmoothControllerMirror : MonoBehaviour
    {
        public static bool isHandlerRegistered;
        
        void Update ()
        {
            if ((NetworkServer.active || NetworkClient.active) && (isHandlerRegistered == false)) {
                RegisterHandlers ();
            }

            if ((NetworkServer.active == false && NetworkClient.active == false) && isHandlerRegistered == true){
                isHandlerRegistered = false;
            }
        }

        public static void RegisterHandlers () {
            // ReplaceHandler overwrites any handler already registered for this message type, so
            // registering again on a later session does not stack handlers.
            NetworkServer.ReplaceHandler<NetworkStateMirror>(SmoothSyncMirror.HandleSync);
            NetworkClient.ReplaceHandler<NetworkStateMirror>(SmoothSyncMirror.HandleSync);
            isHandlerRegistered = true;
        }
    }
}
