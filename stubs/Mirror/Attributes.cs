// Stand-in for Mirror's attributes: markers, read by the weaver stand-in (weaver/): Cmd_/Rpc_/Target_ methods go through Mirror.RemoteCalls, [ServerCallback]/[ClientCallback] methods return at once where the server/client is inactive.
using System;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { public string hook; }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { public int channel; public bool requiresAuthority = true; }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { public int channel; public bool includeOwner = true; }

    [AttributeUsage(AttributeTargets.Method)]
    public class TargetRpcAttribute : Attribute { public int channel; }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerCallbackAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientCallbackAttribute : Attribute { }

    // A string field holding a scene name or path.
    [AttributeUsage(AttributeTargets.Field)]
    public class SceneAttribute : Attribute { }
}
