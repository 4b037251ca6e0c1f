/*
 * The server keeps the hit count and syncs it to clients, where its hook shows the matching visual
 * stage. Trigger contact with a DamageCollider, or a direct Init_TakeHit call, raises the count
 * and sends an RPC that plays the break particles and sound everywhere. Update turns off the
 * collider once the count reaches _maxHits.
 */
using UnityEngine;
using Mirror;

[RequireComponent(typeof(AudioSource))][RequireComponent(typeof(Rigidbody))]
public class BreakableObject : NetworkBehaviour
{
    // ~~~~
    [Header("Breakable Object")]
    [SerializeField] [Range(1, 5)] private int _maxHits = 1;
    [SyncVar(hook = nameof(OnBreakableHealthChange))] public int _currentHit;

    /// <summary>
    /// Needs one object per count from 0 to _maxHits, since the hook indexes it by the new count:
    /// _maxHits 2 needs three stages.
    /// </summary>
    [SerializeField] private GameObject[] _objectVisualObjects = new GameObject[1];

    [SerializeField] private ParticleSystem _breakEffect = null;

    [SerializeField] private Collider _breakableCollider = null;


    private AudioSource _aSrc;

    private void Awake()
    {
        _aSrc = GetComponent<AudioSource>();
    }

    private void OnBreakableHealthChange(int _oldInt, int _newInt)
    {
        // ~~~~ reset all visuals just in-case
        for (int i = 0; i < _objectVisualObjects.Length; i++)
            _objectVisualObjects[i].SetActive(false);

        // ~~~~ activate next visual
        _objectVisualObjects[_newInt].SetActive(true);
    }

    private void Update()
    {
        // ~~~~ disable collider after we finish breaking
        if (_currentHit >= _maxHits)
            _breakableCollider.enabled = false;
    }

    [ServerCallback]
    private void OnTriggerEnter(Collider other)
    {
        if (!NetworkServer.active)
            return;

        // Ignores contacts once fully broken, so trigger hits stop at _maxHits.
        if (_currentHit >= _maxHits)
            return;

        // ~~~~ reach out to check if what we collided with was a weapon collider ---> DamageCollider._playerOwner
        if (other.GetComponent<DamageCollider>())
            Init_TakeHit(other.gameObject.transform.forward);
    }

    [ServerCallback]
    public void Init_TakeHit(Vector3 _origin)
    {
        if (!NetworkServer.active)
            return;

        // ~~~~ take hit (client)
        _currentHit = _currentHit + 1;

        // ~~~~ visual effects (server / all client(s))
        Rpc_BreakEffect(_origin);
    }

    [ClientRpc]
    private void Rpc_BreakEffect(Vector3 _originPos)
    {
        // Aims the effect along the hitter's forward direction, set as a local rotation.
        _breakEffect.transform.localRotation = Quaternion.LookRotation(_originPos);
        _breakEffect.Play();

        // ~~~~ aSrc
        _aSrc.pitch = Random.Range(0.9825f, 1.095f);
        _aSrc.Play();
    }
}
