/*
 * Base for creep behaviours: Awake finds the parent Creep and its ScriptableCreep, each frame
 * counts down knockback, and the abstract update hooks run only on the server while the creep has
 * an aggroed object.
 */
using Mirror;
using UnityEngine;

public abstract class CreepBehavior : MonoBehaviour
{
    [HideInInspector] public Creep _baseCreep;
    [HideInInspector] public ScriptableCreep _scriptCreep;

    [HideInInspector] public float _knockbackBuffer = 0;
    private bool _isKnockedBack = false;

    public abstract void Behavior_OnFixedUpdate();
    public abstract void Behavior_OnUpdate();

    public abstract void Behavior_OnSpawn();
    public abstract void Behavior_OnAggro();
    public abstract void Behavior_OnAttack();
    public abstract void Behavior_OnHurt();
    public abstract void Behavior_OnDeath();
    public abstract void Reset_Behavior();

    private bool _isValidForUpdate()
    {
        if (_baseCreep.isServer == false)
            return false;

        if (!_baseCreep._aggroedNetObj)
            return false;

        return true;
    }

    public virtual void Awake()
    {
        // ~~~~ stuffs
        _baseCreep = GetComponentInParent<Creep>();
        _scriptCreep = _baseCreep._scriptCreep;
    }

    public virtual void Update()
    {
        // ~~~~ knockback
        if (_knockbackBuffer > 0 && _baseCreep._pathFindCtrl.RayGroundCheck() == true)
        {
            _isKnockedBack = true;
            _knockbackBuffer -= Time.deltaTime;
        }

        // The _isKnockedBack flag makes the Action layer return to Empty once per knockback rather
        // than every frame.
        if (_knockbackBuffer <= 0 && _isKnockedBack == true)
        {
            _baseCreep.Rpc_CrossFadeAnim("Empty", 0.085f, CreepAnimLayer.Action);

            _knockbackBuffer = 0;
            _isKnockedBack = false;
        }

        if (_isValidForUpdate() == false)
            return;

        Behavior_OnUpdate();
    }


    public void FixedUpdate()
    {
        if (_isValidForUpdate() == false)
            return;

        Behavior_OnFixedUpdate();
    }

    public void Play_CreepAttackSound(int _value)
    {
        // Skips the sound when a main player exists in another scene; _value indexes the creep's
        // attack clip array, played at 0.45 volume.
        if (Player._mainPlayer != null)
        {
            if (Player._mainPlayer.gameObject.scene != gameObject.scene)
            {
                return;
            }
        }


        _baseCreep._creepDynamicASrc.PlayOneShot(_scriptCreep._generalCreepAudio._attackSfx[_value], 0.45f);
    }
}
