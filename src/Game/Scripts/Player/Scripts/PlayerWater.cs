/*
 * Tracks whether the player is in water through trigger callbacks on colliders in the "Water"
 * layer. While submerged, it lowers the move component's underwater gravity modifier over time and
 * allows swimming up after a short delay. Entering and exiting play effects and sounds, and on the
 * server they shift the animation speed modifier by 0.55. Triggers are ignored while the player is
 * buffering or while the load buffer is still counting down, and buffering while in water forces
 * an exit.
 */
using UnityEngine;

public class PlayerWater : MonoBehaviour
{
    [Header("Player Water")]
    [SerializeField] private float _currentLoadBuffer = 0.65f;
    public bool _isInWater = false;
    public bool _canSwimUp = false;

    private float _allowSwimUpBuffer = 0;

    private Player _player;
    private PlayerMove _pMove;
    private PlayerVisual _pVisual;
    private PlayerSound _pSound;

    private void Awake() {
        _player = GetComponentInParent<Player>();
        _pMove = GetComponentInParent<PlayerMove>();
        _pVisual = GetComponentInParent<PlayerVisual>();
        _pSound = GetComponentInParent<PlayerSound>();
    }

    private void Update() {
        Handle_UnderwaterGravity();
        Handle_LoadBuffer();

        // Reset every frame out of water, so the gravity change never outlasts the swim.
        if (!_isInWater)
            _pMove._underwaterGravityScaleMod = 0;

        if (_player._bufferingStatus && _isInWater)
            Init_ExitWater();
    }

    private void Handle_UnderwaterGravity()
    {
        if(!_isInWater) {
            _canSwimUp = false;
            _allowSwimUpBuffer = 0;
        } else {
            // The buffer grows by 0.12 per second, so swimming up is allowed after about 0.05 /
            // 0.12 ≈ 0.42 seconds in water.
            _canSwimUp = _allowSwimUpBuffer >= 0.05f;
            if (_allowSwimUpBuffer < 0.05f)
                _allowSwimUpBuffer += (0.12f * Time.deltaTime);

            // Falls by 0.12 per second until it passes -0.095, so the last frame's step can take
            // it slightly below that value.
            if (_pMove._underwaterGravityScaleMod > -0.095f)
                _pMove._underwaterGravityScaleMod -= (0.12f * Time.deltaTime);
        }
    }

    private void Handle_LoadBuffer()
    {
        if (_player._bufferingStatus)
            return;

        if (_currentLoadBuffer > 0)
            _currentLoadBuffer -= Time.deltaTime;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer != LayerMask.NameToLayer("Water"))
            return;
        if (_player._bufferingStatus)
            return;
        if (_currentLoadBuffer > 0)
            return;
        if (_isInWater)
            return;

        _pVisual._waterEnterEffect.Play();
        _pVisual._waterExitEffect.Stop();

        if (_pVisual.isServer)
            _pVisual._movementAnimSpeedMod = _pVisual._movementAnimSpeedMod - 0.55f;

        _pSound._aSrcGeneral.PlayOneShot(_pSound._waterEnter, 0.45f);
        _isInWater = true;
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.layer != LayerMask.NameToLayer("Water"))
            return;
        if (_currentLoadBuffer > 0)
            return;
        if(_player._bufferingStatus)
            return;

        if(_pMove.isLocalPlayer)
            _pMove._currentRevUpSpeed = -3.5f;

        if (!_isInWater && _pVisual.isServer) // In the water with no enter counted (spawned or loaded in it): its slowdown.
            _pVisual._movementAnimSpeedMod = _pVisual._movementAnimSpeedMod - 0.55f;

        _isInWater = true;
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer != LayerMask.NameToLayer("Water"))
            return;
        if (_player._bufferingStatus)
            return;
        if (_currentLoadBuffer > 0)
            return;
        if (!_isInWater)
            return;
     
        Init_ExitWater();
    }

    private void Init_ExitWater()
    {
        _pVisual._waterExitEffect.Play();

        // Adds back the 0.55 taken off on entry or in OnTriggerStay; each exit has to pair with
        // one counted entry to keep the modifier balanced.
        if (_pVisual.isServer)
            _pVisual._movementAnimSpeedMod = _pVisual._movementAnimSpeedMod + 0.55f;

        if(_pSound._aSrcGeneral.enabled)
            _pSound._aSrcGeneral.PlayOneShot(_pSound._waterExit, 0.45f);

        // Clears the negative rev-up speed that OnTriggerStay sets each frame, and resets air
        // time, so the local player leaves the water with normal movement.
        if (_pMove.isLocalPlayer && _pMove._currentRevUpSpeed < 0) {
            _pMove._currentRevUpSpeed = 0;
            _pMove._airTime = 0;
        }

        _isInWater = false;
    }
}
