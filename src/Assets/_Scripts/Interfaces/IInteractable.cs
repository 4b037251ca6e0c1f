/*
 * Contract for objects that react to an interaction, receiving the Mirror NetworkIdentity
 * involved.
 */
using Mirror;

public interface IInteractable
{
    void OnInteract(NetworkIdentity _netID);
}
