/// <summary>
/// Int-backed ground kinds; Basic is zero, so it is the default.
/// </summary>
public enum GroundMaterial
{
    Basic,
    Stone,
    Grass,
    Water,
    Wood
}
