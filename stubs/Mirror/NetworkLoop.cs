// Stand-in for Mirror's update loop: at each EngineHost.FrameEnd it fails a pending client connect, delivers queued messages in send order, then calls SyncVar hooks of changed fields; clears all static state on EngineHost.Resetting.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    internal static class NetworkLoop
    {
        static readonly Queue<Action> pending = new Queue<Action>();

        internal static void Hook()
        {
            EngineHost.FrameEnd -= FrameEnd;
            EngineHost.FrameEnd += FrameEnd;
            EngineHost.Resetting -= Reset;
            EngineHost.Resetting += Reset;
        }

        internal static void Enqueue(Action delivery) => pending.Enqueue(delivery);

        static void FrameEnd()
        {
            if (NetworkClient.isConnecting && !Net.PollConnect())
            {
                NetworkClient.isConnecting = false;
                Debug.LogWarning($"[Mirror] no server reachable at {(NetworkManager.singleton != null ? NetworkManager.singleton.networkAddress : "?")} from this process.");
                if (NetworkManager.singleton != null) NetworkManager.singleton.OnClientDisconnect();
                else NetworkClient.Shutdown();
            }

            Net.FrameEnd();

            // Messages queued while delivering wait for the next frame.
            for (int n = pending.Count; n > 0; n--)
            {
                try { pending.Dequeue()(); }
                catch (Exception e) { Debug.LogException(e); }
            }

            if (!NetworkClient.active || Net.IsRemoteClient) return;
            foreach (NetworkIdentity identity in new List<NetworkIdentity>(NetworkServer.spawned.Values))
                if (identity != null) identity.PollSyncVars();
        }

        static void Reset()
        {
            pending.Clear();
            Net.Reset();
            NetworkServer.ResetStatics();
            NetworkClient.ResetStatics();
            NetworkManager.singleton = null;
        }
    }
}
