// Stand-in for the calls Mirror's weaver generates (weaver/ inserts them): a woven [Command]/[ClientRpc]/[TargetRpc] method asks Intercept first and
// returns at once when it answers true. In-process (solo, host's own client) it answers false: the method runs as written.
using System.Reflection;

namespace Mirror
{
    public static class RemoteCalls
    {
        public static bool Intercept(NetworkBehaviour self, string method, object[] args)
        {
            if (Net.invoking) { Net.invoking = false; return false; }  // received from the network: run here
            MethodInfo m = Net.MethodOf(self.GetType(), method, args.Length);
            if (m == null) return false;
            if (m.IsDefined(typeof(CommandAttribute), true))
            {
                if (!Net.IsRemoteClient) return false;
                if (self.netId != 0) Net.server.Send(Net.Call("cmd", self, method, args));
                return true;
            }
            if (Net.IsRemoteClient) return true;  // rpcs are the server's to call
            if (!NetworkServer.active || self.netId == 0) return false;
            if (m.IsDefined(typeof(TargetRpcAttribute), true))
            {
                NetworkConnectionToClient target = args.Length > 0 && args[0] is NetworkConnectionToClient c ? c : self.connectionToClient;
                if (target == null || target.peer == null) return false;
                target.peer.Send(Net.Call("rpc", self, method, args));
                return true;
            }
            bool includeOwner = m.GetCustomAttribute<ClientRpcAttribute>(true).includeOwner;
            var call = Net.Call("rpc", self, method, args);
            foreach (NetworkConnectionToClient conn in NetworkServer.connections.Values)
                if (conn.peer != null && conn.isReady && (includeOwner || conn != self.connectionToClient)) conn.peer.Send(call);
            return !NetworkClient.active;  // a dedicated server has no client copy to run it on
        }
    }
}
