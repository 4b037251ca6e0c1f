/// <summary>
/// Four byte-backed lock levels, from None at zero to Hard_lock at three.
/// </summary>
public enum MovementLockType : byte
{
    None,
    Soft_lock,
    Soft_lock_bounce,
    Hard_lock
}
