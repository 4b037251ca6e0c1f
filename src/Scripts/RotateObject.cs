/*
 * Spins this transform about its local axes every LateUpdate, with per-axis rates that can ease
 * from start to end values.
 */
using UnityEngine;
using UnityEngine.Events;

public class RotateObject : MonoBehaviour
{
    [SerializeField]
    private float startRotX, startRotY, startRotZ,  endRotX,  endRotY, endRotZ;

    [Range(-360f, 360f)]
    [SerializeField]
    private float _rotX = 0f;
    [Range(-360f, 360f)]
    [SerializeField]
    private float _rotY = 0f;
    [Range(-360f, 360f)]
    [SerializeField]
    private float _rotZ = 0f;

    [SerializeField]
    private bool _ignoreX = false, _ignoreY = false, _ignoreZ = false;

    [Header("Rotation Interpolation")]
    [SerializeField] private bool _lerpRotation = false;
    [SerializeField] private float _lerpTime = 16.5f;

    /// <summary>
    /// Re-enabling restarts easing from the start values.
    /// </summary>
    private void OnEnable() => Init_LerpValues();

    private void LateUpdate() => Handle_Rotation();

    public void Init_LerpValues()
    {
        if (!_lerpRotation)
        {
            return;
        }

        _rotX = startRotX;
        _rotY = startRotY;
        _rotZ = startRotZ;
    }

    public void Alter_RotationValues(Vector3 _rot)
    {
        _rotX = _rot.x;
        _rotY = _rot.y;
        _rotZ = _rot.z;
    }

    private void Handle_Rotation()
    {
        if (_lerpRotation)
        {
            // Easing uses scaled time, so it stops at timeScale 0 while the spin below continues
            // on unscaled time.
            _rotX = Mathf.Lerp(_rotX, endRotX, _lerpTime * Time.deltaTime);
            _rotY = Mathf.Lerp(_rotY, endRotY, _lerpTime * Time.deltaTime);
            _rotZ = Mathf.Lerp(_rotZ, endRotZ, _lerpTime * Time.deltaTime);
        }

        // An ignored axis has its stored rate overwritten with 0.
        if (_ignoreX) _rotX = 0f;
        if (_ignoreY) _rotY = 0f;
        if (_ignoreZ) _rotZ = 0f;

        // Each rate times 25.5 gives degrees per unscaled second: _rotY of 2 turns 51° per second.
        transform.Rotate(_rotX * 25.5f * Time.unscaledDeltaTime, _rotY * 25.5f * Time.unscaledDeltaTime, _rotZ * 25.5f * Time.unscaledDeltaTime, Space.Self);
    }
}
