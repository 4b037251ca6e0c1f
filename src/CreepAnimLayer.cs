// Animator layers of a creep, passed to Creep.Server_CrossFadeAnim.
public static class CreepAnimLayer
{
    /// <summary>
    /// These are animator layer indices. Layer 0 is the base layer and is never used through these
    /// constants.
    /// </summary>
    public const int Override = 1;
    public const int Action = 2;
}
