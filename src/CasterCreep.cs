/*
 * A creep behaviour whose overrides do nothing, so only the base class's knockback countdown and
 * server-only update gating act on this creep.
 */
using UnityEngine;

public class CasterCreep : CreepBehavior
{
    public override void Behavior_OnSpawn()
    {
    }

    public override void Behavior_OnAggro()
    {
    }

    public override void Behavior_OnAttack()
    {
    }

    public override void Behavior_OnHurt()
    {
    }

    public override void Behavior_OnDeath()
    {
    }

    public override void Reset_Behavior()
    {
    }

    public override void Behavior_OnUpdate()
    {

    }

    public override void Behavior_OnFixedUpdate()
    {

    }
}
