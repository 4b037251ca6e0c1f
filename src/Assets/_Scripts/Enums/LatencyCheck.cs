/// <summary>
/// Two-value int-backed choice; IGNORE_LATENCY is zero and thus the default.
/// </summary>
public enum LatencyCheck
{
    IGNORE_LATENCY,
    REF_LATENCY
}
