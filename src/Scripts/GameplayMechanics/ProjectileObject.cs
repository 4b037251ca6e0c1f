using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pooled projectile. OnEnable resets its state on every reuse, Init_StopProjectile ends it at most
/// once per use, and a timed invoke hands it back to the pool.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class ProjectileObject : MonoBehaviour
{
    [Header("Spawn Conditions")]
    public DelaySpawn[] _delaySpawns;
    [SerializeField] private bool _delaySpawnsOnAwake = true;
    [SerializeField] private bool _delaySpawnsOnStop = false;
    [SerializeField] private bool _endSpawnsOnStop = false;

    [Header("Projectile Transform")]
    public Transform _parentTransform = null;
    public Vector3 _offsetPosition = Vector3.zero;
    public bool _applyPositionToParent = false;
    public bool _applyRotationToParent = true;

    [Header("Projectile Speed")]
    [SerializeField] private float _projectileForwardSpeed = 0.65f;
    [SerializeField] private float _forwardSpeedModifyOnCollide = 0;

    [SerializeField] private float _timeBeforeMovement = 0;
    [SerializeField] private bool _stackSpeedModify = false;             // bool to stack modifications to speed on collides.
    [SerializeField] private bool _alwaysKinematic = false;

    private float _currentProjectileForwardSpeed = 0;
    private bool _speedModfied = false;
    private bool _isStopped = false;
    private bool _initMovement = false;

    [Header("Projectile Gravity")]
    [SerializeField] private float _gravity = 0;
    [SerializeField] private float _projectileUpwardsForce = 0;

    [Header("Projectile Bounce")]
    [SerializeField] private float _bounceVelocity = 0;

    [Header("Projectile Lifetime")]
    [SerializeField] private float _projectileLifetime = 4.5f;
    [SerializeField] private float _lifeTimeModifyOnCollide = 0;
    [SerializeField] private float _returnToObjectPoolTime = 1.5f;
    [SerializeField] private bool _stackLifeTimeModify = true;           // bool to stack modifications to life time on collides.
    [SerializeField] private bool _destroyOnStop = false;

    private float _currentLifetimeValue = 0;
    private bool _lifeTimeModified = false;

    [Header("Projectile Collision Callback")]
    [SerializeField] private bool _stopOnGroundCollide = true;
    [SerializeField] private bool _stopOnEntityCollide = true;
    [SerializeField] private bool _disableDamageColliderOnStop = false;
    [SerializeField] private bool _stopIfOnSeperateScene = false;
    [SerializeField] private bool _stopVelocityOnEntityCollide = false;

    [Header("Projectile Visual")]
    [SerializeField] private GameObject _projectileVisual = null;
    [SerializeField] private Animator _projectileAnim = null;
    [SerializeField] private bool _collisionAnimation = true;           // have a collision callback bool to show collision animations.
    [SerializeField] private ParticleSystem _projectileOnStopEffect = null;
    [SerializeField] private GameObject[] _visualsToHideOnStopped;

    [Header("Camera Shake")]
    [SerializeField] private float _distanceToShakeCamera = 0;

    [Header("Projectile Audio")]
    [SerializeField] private AudioSource _aSrcOnStop = null;
    private ParticleSystem[] _particleCache;
    private AudioSource[] _aSrcCache;

    private Rigidbody _rb = null;
    private DamageCollider _dmgCollider = null;

    /// <summary>
    /// The order of these checks matters. If both are ticked, spawning on awake wins over spawning
    /// on stop, and ending spawns on stop also clears spawning on stop.
    /// </summary>
    void OnValidate()
    {
        // Validate values to prevent conflicting spawns.
        if (_delaySpawnsOnAwake) _delaySpawnsOnStop = false;
        if (_delaySpawnsOnStop) _delaySpawnsOnAwake = false;
        if (_endSpawnsOnStop) _delaySpawnsOnStop = false;

        if (_timeBeforeMovement < 0f) _timeBeforeMovement = 0f;
        if (_bounceVelocity < 0f) _bounceVelocity = 0f;
    }

    /// <summary>
    /// Child audio sources and particle systems are cached once here. Children added later are not
    /// affected by OnEnable.
    /// </summary>
    public virtual void Awake()
    {
        _rb = GetComponent<Rigidbody>();
        _dmgCollider = GetComponentInChildren<DamageCollider>();

        _aSrcCache = GetComponentsInChildren<AudioSource>();
        _particleCache = GetComponentsInChildren<ParticleSystem>();
    }

    /// <summary>
    /// Runs on each activation from the pool, so every field changed while in flight is reset
    /// below.
    /// </summary>
    public virtual void OnEnable()
    {
        // Enable and disable audio source.
        if (Player._mainPlayer)
        {
            // Only projectiles in the local player's scene make sound. Ones in other scenes stay
            // silent.
            for (int i = 0; i < _aSrcCache.Length; i++)
            {
                _aSrcCache[i].enabled = Player._mainPlayer.gameObject.scene == gameObject.scene;
            }
            for (int i = 0; i < _particleCache.Length; i++)
            {
                // Only systems that play on awake are stopped, so systems started in code are left
                // alone.
                if (_particleCache[i].main.playOnAwake && Player._mainPlayer.gameObject.scene != gameObject.scene)
                {
                    _particleCache[i].Stop();
                }
            }

            // Call visual set active.
            if (_projectileVisual) _projectileVisual.SetActive(Player._mainPlayer.gameObject.scene == gameObject.scene);

            // Shows again the visuals that the previous stop hid or stopped.
            if (_visualsToHideOnStopped.Length != 0)
            {
                for (int i = 0; i < _visualsToHideOnStopped.Length; i++)
                {
                    if (_visualsToHideOnStopped[i].GetComponent<ParticleSystem>())
                    {
                        _visualsToHideOnStopped[i].GetComponent<ParticleSystem>().Play();
                    }
                    else
                    {
                        _visualsToHideOnStopped[i].SetActive(true);
                    }
                }
            }
        }

        // Cache current projectile value and reset properties.
        _currentProjectileForwardSpeed = _projectileForwardSpeed;
        // Starts again from the configured values, because collisions may have changed the current
        // ones.
        _currentLifetimeValue = _projectileLifetime;
        _speedModfied = false;
        _lifeTimeModified = false;

        // Reset physics.
        if (_dmgCollider)
        {
            // Clears buffers left over from the previous use of this pooled object.
            _dmgCollider._pooledBuffers.Clear();
            _dmgCollider._disableCollider = false;
        }
        if (!(_alwaysKinematic)) _rb.isKinematic = false;
        _rb.velocity = Vector3.zero;
        // The offset is added to the position the object has when enabled, so it shifts by
        // _offsetPosition once per activation.
        transform.position += _offsetPosition;
        _isStopped = false;
        // Clearing this lets FixedUpdate schedule Init_Movement again.
        _initMovement = false;

        // Initalize our child spawns if they are initalized on awake.
        if (_delaySpawnsOnAwake) Init_DelaySpawns();

        // Call camera shake
        if (_distanceToShakeCamera > 0f)
        {
            if (Player._mainPlayer)
            {
                float d = Vector3.Distance(transform.position, Player._mainPlayer.transform.position);
                // Shakes only within range. With 10, a player at 8 units shakes and one at 12
                // doesn't.
                if (d <= _distanceToShakeCamera) CameraFunction._current.MyShaker.Shake(CameraFunction._current.ShakePreset);
            }
        }

        // Play 'Spawn' animation.
        if (_projectileAnim) _projectileAnim.CrossFade("Spawn", 0f);
    }

    #region Spawn Delays
    void Init_DelaySpawns()
    {
        for (int i = 0; i < _delaySpawns.Length; i++)
        {
            // One coroutine per entry. They end early on StopAllCoroutines or when the object is
            // disabled.
            StartCoroutine(SpawnDelay_Object(i));
        }
    }

    IEnumerator SpawnDelay_Object(int _index)
    {
        yield return new WaitForSeconds(_delaySpawns[_index]._timeDelay);

        GameObject _newObj = null;
        if (_delaySpawns[_index]._useObjectPool)
        {
            _newObj = PoolManager._current.GenerateObject(_delaySpawns[_index]._objectToSpawn, string.Empty, 0f);
        }
        else
        {
            _newObj = Instantiate(_delaySpawns[_index]._objectToSpawn);
        }

        // The spawn uses this projectile's pose at the moment the delay ends, not when it started.
        _newObj.transform.SetPositionAndRotation(transform.position, transform.rotation);

        ProjectileObject _projectileObj = _newObj.GetComponentInChildren<ProjectileObject>();
        if (_projectileObj)
        {
            // Passes the owner on, so chained spawns keep the same parent reference.
            _projectileObj._parentTransform = _parentTransform;
        }

        DamageCollider _subDmgCollider = _newObj.GetComponentInChildren<DamageCollider>();
        if (_subDmgCollider && _parentTransform)
        {
            _subDmgCollider._parentObject = _parentTransform.gameObject;
            _subDmgCollider.Get_ParentObjectInfo(_parentTransform.gameObject);
        }

        SkillObject _skillObj = _newObj.GetComponent<SkillObject>();
        if(_skillObj)
        {
            // When the spawned object has a SkillObject, this object must have one too, to copy
            // potency from.
            _skillObj._potencyValue = GetComponent<SkillObject>()._potencyValue;
        }

        _newObj.transform.SetParent(_parentTransform);
        // The object ends with no parent. The default worldPositionStays keeps the pose set above.
        _newObj.transform.SetParent(null);
    }
    #endregion
    public virtual void Update()
    {
        // Lifetime is ticked before following the parent, so a stop in this frame still lets the
        // position update below.
        Handle_ProjectileLifetime();

        // Apply our position to our parent object and overwrite it. We do not want a parented parent transform.
        if (_parentTransform && _applyPositionToParent)
        {
            // Kinematic, so the rigidbody doesn't fight the position written every frame.
            _rb.isKinematic = true;
            transform.position = _parentTransform.position + _offsetPosition;
        }

        // Stop this object once the damage collider is no longer active.
        if (_dmgCollider && _dmgCollider._disableCollider) Init_StopProjectile();

        // Stop this object if we travel to seperate scenes. //
        if (_parentTransform && _parentTransform.gameObject.scene != gameObject.scene && _stopIfOnSeperateScene) Init_StopProjectile();
    }

    /// <summary>
    /// A configured lifetime of 0 or less means the projectile never times out.
    /// </summary>
    void Handle_ProjectileLifetime()
    {
        // Only tick down the lifetime value if the projectile is active and the
        // lifetime value is above zero.
        if (_projectileLifetime <= 0f || _isStopped) return;

        // Lifetime added by a collision can raise the value above 0 again and resume the
        // countdown.
        if (_currentLifetimeValue > 0f) _currentLifetimeValue -= Time.deltaTime;
        if (_currentLifetimeValue <= 0f)
        {
            Init_StopProjectile();
        }
    }

    public virtual void FixedUpdate()
    {
        if (_isStopped) return;

        // Calculate gravity.
        if (_initMovement) _rb.AddForce((_gravity * Time.deltaTime) * (Vector3.down), ForceMode.Impulse);

        // Check our horizontal ground collides.
        LayerMask _mask = LayerMask.GetMask("Ground");
        // Rays use this object's own scene physics, so projectiles in other loaded scenes hit only
        // their own ground.
        PhysicsScene _physicsScene = gameObject.scene.GetPhysicsScene();

        // The ray starts 3.5 units behind and is 6.5 long, so it covers from 3.5 behind to 3.0
        // ahead.
        if (_physicsScene.Raycast((transform.position - transform.forward * 3.5f), transform.forward, 6.5f, _mask) && _stopOnGroundCollide)
        {
            Init_StopProjectile();
        }

        // The downward check applies only to projectiles with gravity.
        if (_physicsScene.Raycast(transform.position, Vector3.down, 1.5f, _mask) && _stopOnGroundCollide && _gravity > 0f)
        {
            Init_StopProjectile();
        }

        // Collision speed changes can go negative. Speed is held at 0 or above.
        if (_currentProjectileForwardSpeed < 0f) _currentProjectileForwardSpeed = 0f;

        // Start movement once, after the set delay, if the projectile is not kinematic.
        if (!(_initMovement) && (!_alwaysKinematic))
        {
            // The IsInvoking check keeps one pending Init_Movement instead of one per physics
            // step.
            if (!IsInvoking("Init_Movement")) Invoke("Init_Movement", _timeBeforeMovement);
        }
    }

    void Init_Movement()
    {
        // The upward speed depends on the frame time at the moment it runs. An upward force of 2
        // with a 0.02 delta gives 3.4.
        _rb.velocity = (_projectileUpwardsForce * 85f * Time.deltaTime) * Vector3.up;
        // The default speed of 0.65 gives a 55.25 impulse, applied in local space, so it follows
        // the projectile's facing.
        Vector3 _forwardMovement = (_currentProjectileForwardSpeed * 85f) * Vector3.forward;
        _rb.AddRelativeForce(_forwardMovement, ForceMode.Impulse);

        // Preventing any reinvocation of movement.
        _initMovement = true;
    }

    public virtual void OnTriggerEnter(Collider _other)
    {
        if (_isStopped) return;
        // Ignores the collider of the object that fired it.
        if (_dmgCollider && _other.gameObject == _dmgCollider._parentObject) return;

        if (_other.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            if (_stopOnGroundCollide)
            {
                // Ground hit callback.
                Init_StopProjectile();
            }
            else
            {
                // Callback to bounce if we enter triggers of the 'Ground' layer.
                if (_bounceVelocity > 0f) _rb.velocity = new Vector3(_rb.velocity.x, _bounceVelocity, _rb.velocity.z);
            }
        }

        // Without a damage collider, any trigger stops the projectile, ground included.
        if (_stopOnEntityCollide && !_dmgCollider)
        {
            // Hit callback on entities..
            Init_StopProjectile();
        }

        // Play collide animations.
        if (_projectileAnim && _collisionAnimation)
        {
            // The collide animation plays even on ground bounces that don't stop the projectile.
            _projectileAnim.CrossFade("Collide", 0f);
        }
    }

    public void Projectile_CollideCallback()
    {
        // Try to stop, as we are depending on the collision animations to set this off.
        // if the collision animation is NOT being used, then there wouldnt really be a point
        // to have this variable set to true, because we already stop movement on trigger collisions.
        if (_stopOnEntityCollide && !_isStopped) Init_StopProjectile();

        // Stop velocity to be still.
        if (_stopVelocityOnEntityCollide) _rb.isKinematic = true;


        // These run after the stop above. Once stopped, the lifetime no longer ticks down and
        // movement can't start.
        Modify_ProjectileLifeTime();
        Modify_ProjectileSpeed();
    }


    void Modify_ProjectileLifeTime()
    {
        // A modifier of 0 disables the change.
        if (_lifeTimeModifyOnCollide == 0f) return;
        // If we want to stack, or if we havent stacked, then call out the lifetime
        // modification.
        if (!(_stackLifeTimeModify) && _lifeTimeModified) return;

        // Modify the lifetime value.
        _currentLifetimeValue += _lifeTimeModifyOnCollide;
        // Without stacking, only the first collide applies. With stacking, +1 over three collides
        // gives +3.
        _lifeTimeModified = true;
    }

    void Modify_ProjectileSpeed()
    {
        if (_forwardSpeedModifyOnCollide == 0f) return;
        // Same rule as lifetime: without stacking, only the first collide changes speed.
        if (!(_stackSpeedModify) && _speedModfied) return;

        _currentProjectileForwardSpeed += _forwardSpeedModifyOnCollide;
        _speedModfied = true;
    }

    // This function is called when the projectile has reached it's end life.
    // This has a few other things that can occur after it ends too.
    void Init_StopProjectile()
    {
        // The guard makes every stop path after the first one do nothing.
        if (_isStopped) return;

        // Stop visuals and effects show only in the local player's scene.
        if (Player._mainPlayer && Player._mainPlayer.gameObject.scene == gameObject.scene)
        {
            if (_visualsToHideOnStopped.Length != 0)
            {
                for (int i = 0; i < _visualsToHideOnStopped.Length; i++)
                {
                    if (_visualsToHideOnStopped[i].GetComponent<ParticleSystem>())
                    {
                        _visualsToHideOnStopped[i].GetComponent<ParticleSystem>().Stop();
                    }
                    else
                    {
                        _visualsToHideOnStopped[i].SetActive(false);
                    }
                }
            }

            if (_projectileOnStopEffect)
            {
                _projectileOnStopEffect.Play();
            }
        }

        // Make object not kinematic unless it is always kinematic.
        if (!(_alwaysKinematic)) _rb.isKinematic = false;
        else _rb.isKinematic = true;
        _rb.velocity = Vector3.zero;
        _isStopped = true;
        // Cancels a pending launch so a projectile stopped before its delay never moves.
        CancelInvoke("Init_Movement");

        if (_disableDamageColliderOnStop && _dmgCollider)
        {
            _dmgCollider._disableCollider = true;
        }

        // Initalize any additional spawn points.
        if (_delaySpawnsOnStop) Init_DelaySpawns();

        if (_aSrcOnStop && _aSrcOnStop.enabled)
        {
            // A small random pitch change keeps repeated hits from sounding identical.
            _aSrcOnStop.pitch = Random.Range(0.9874612f, 1.156439f);
            _aSrcOnStop.Play();
        }

        if (_endSpawnsOnStop)
        {
            // Cancels delayed spawns that haven't fired yet. OnValidate keeps this from being set
            // together with spawning on stop.
            StopAllCoroutines();
        }

        if (_destroyOnStop)
        {
            Destroy(gameObject, _returnToObjectPoolTime);
        }

        // Return the object to a resting pool.
        if (IsInvoking("ReturnObjectToPool")) CancelInvoke("ReturnObjectToPool");
        // Replaces any pending return, so the timer restarts from this stop.
        Invoke("ReturnObjectToPool", _returnToObjectPoolTime);
    }

    // This function will return the instantiated gameobject into a seperate pool.
    void ReturnObjectToPool() => PoolManager._current.Init_ReturnObjectToContainer(this.gameObject);
}
