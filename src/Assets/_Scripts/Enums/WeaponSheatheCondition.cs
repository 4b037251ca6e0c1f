/// <summary>
/// Two byte-backed weapon states; PutAway is zero, the default value.
/// </summary>
public enum WeaponSheatheCondition : byte
{
    PutAway,
    TakenOut
}
