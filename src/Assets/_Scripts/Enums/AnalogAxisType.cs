/// <summary>
/// Byte-backed enum naming four input-device categories that an analog axis can come from.
/// </summary>
public enum AnalogAxisType : byte
{
    Axis_Mouse,
    Axis_Xbox,
    Axis_Playstation,
    Axis_Misc,
}
