/// <summary>
/// Holds two strings: a server name and its MOTD text.
/// </summary>
public struct ServerSyncInfo
{
    public string _serverName;
    public string _serverMOTD;
}
