/// <summary>
/// Byte-backed two-value mode switch, Pve or Pvp; Pve is the default.
/// </summary>
public enum VersusCondition : byte
{
    Pve,
    Pvp
}
