/*
 * Pairs a networked object with a float threat amount held for it.
 */
using Mirror;

public class CreepThreatSlot
{
    public NetworkIdentity _netObj;
    public float _currentThreat;
}
