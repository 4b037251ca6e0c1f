// Stand-in for Mirror's NetworkConnection/ToClient/ToServer: in-process the host's local pair, Send queues the message for the other side (NetworkLoop);
// a connection to another process sends over its TCP link (Net).
using UnityEngine;

namespace Mirror
{
    public abstract class NetworkConnection
    {
        public readonly int connectionId;
        public bool isReady;
        public NetworkIdentity identity { get; internal set; }

        protected NetworkConnection(int id) { connectionId = id; }

        public abstract void Send<T>(T message, int channelId = 0) where T : struct, NetworkMessage;
        public abstract void Disconnect();
        public override string ToString() => $"connection({connectionId})";
    }

    public class NetworkConnectionToClient : NetworkConnection
    {
        readonly string _address;
        public string address => _address;
        internal Peer peer;  // a client in another process

        public NetworkConnectionToClient(int id, string address = "localhost") : base(id) { _address = address; }

        // Reaches the client handlers on the next frame end; only the host's local client exists in this process.
        public override void Send<T>(T message, int channelId = 0)
        {
            if (this == NetworkServer.localConnection) NetworkLoop.Enqueue(() => NetworkClient.Deliver(message));
            else peer?.Send(Net.Message(message));
        }

        public override void Disconnect()
        {
            if (this == NetworkServer.localConnection) NetworkClient.Disconnect();
            else if (peer != null) peer.Close();  // removed at the next frame end, as Mirror does
            else NetworkServer.RemoveConnection(this);
        }
    }

    public class NetworkConnectionToServer : NetworkConnection
    {
        public NetworkConnectionToServer() : base(0) { }

        // Reaches the server handlers with the host's local connection on the next frame end.
        public override void Send<T>(T message, int channelId = 0)
        {
            NetworkConnectionToClient conn = NetworkServer.localConnection;
            if (Net.server != null) Net.server.Send(Net.Message(message));
            else if (conn != null) NetworkLoop.Enqueue(() => NetworkServer.Deliver(conn, message));
            else Debug.LogWarning($"[Mirror] {typeof(T).Name} sent with no server in this process.");
        }

        public override void Disconnect() => NetworkClient.Disconnect();
    }
}
