/// <summary>
/// Contract for anything that accepts a DamageStruct, which arrives by value.
/// </summary>
public interface ITakeDamage
{
    void TakeDamage(DamageStruct _damage);
}
