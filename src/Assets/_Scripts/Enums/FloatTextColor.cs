/// <summary>
/// Int-backed categories for floating text; Miss is zero, so the default.
/// </summary>
public enum FloatTextColor
{
    Miss,
    Damage,
    PlayerTakeDamage,
    Critical,
    Exp,
    Heal,
}
