/*
 * Pairs a networked object with the floating value shown for it.
 */
using Mirror;

public class DamageNumberSlot
{
    public NetworkIdentity _netObj;
    public FloatingValue _floatValue;
}
