/*
 * Drives a pooled popup that shows a number, a status word or an EXP gain. OnEnable resets its
 * timers. Each Update picks the text, briefly drifts in a looping pattern, rises after a short
 * delay, shrinks after the display time, and trails a target 0.85 above it. Once its lifetime runs
 * out, it hands itself back to PoolManager.
 */
using UnityEngine;
using TMPro;

public class FloatingValue : MonoBehaviour
{
    public int _value = 0;

    [SerializeField] float _returnToPoolTimeSet = 1.25f;
    [SerializeField] float _displayTimerSet = 0.45f;

    public float _returnToPoolTime = 0f;
    public float _displayTimer = 0f;
    public float _speedTimeSet = 0.35f;

    [Header("Transforms")]
    [SerializeField] Transform _setNumberContainer = null;
    public Transform _setFollowObject = null;
    public LerpScale _lerpScaler = null;

    [Header("Speed Values")]
    public float _floatTextSpeed = 4.5f;
    public float _speedTime = 0f;

    [Header("Float Value Gradients")]
    public TMP_ColorGradient[] _floatGradients = new TMP_ColorGradient[3];
    public TextMeshPro _textMesh = null;
    public GameObject _floatValueBackdropObject = null;

    [Header("Sine Rotation")]
    [SerializeField] float _sineRotationRadius = 2.5f;
    [SerializeField] float _sineRotationTimer = 0.85f;
    [SerializeField] float _sineRotationSpeed = 0.95f;
    float _currentSineRotationSpeed;

    private void Awake()                                                                    
    {
        _lerpScaler = GetComponentInChildren<LerpScale>();
        _textMesh = GetComponentInChildren<TextMeshPro>();
    }

    private void OnEnable()
    {
        Reset_FloatValueParams();
    }

    public void Reset_FloatValueParams()
    {
        _speedTime = 0f;
        _returnToPoolTime = _returnToPoolTimeSet;
        _displayTimer = _displayTimerSet;

        _setNumberContainer.transform.localPosition = Vector3.one;
        _currentSineRotationSpeed = _sineRotationTimer;

        // The scale starts at 3.5 on every axis. Once the display timer runs out,
        // Handle_FloatValueDisplay sets x to 0 and y and z to 12.5.
        _lerpScaler.setScale = Vector3.one * 3.5f;

        // Balance Sine Wave Movement
        int _side = Random.Range(-1, 1);
        if (_side < 0)
        {
            _sineRotationRadius *= -1f;
        }
        else
        {
            _sineRotationRadius *= 1f;
        }
    }

    void Update()
    {
        Handle_FunnyMiscText();
        Handle_FloatValueSineMovement();
        Handle_FloatValueDisplay();
        Handle_FollowPosition();
    }

    void Handle_FunnyMiscText()
    {
        // The backdrop shows only while the text uses the gradient at index 3.
        _floatValueBackdropObject.SetActive(
            _textMesh.colorGradientPreset == _floatGradients[3]);

        // The plain number is written first so that the status codes below, and then the EXP
        // format, can override it.
        _textMesh.text = string.Format("{0}", _value);

        // _value Codes
        // 0 -- miss
        // -1 -- shattered
        // -2 -- blocked
        // -3 -- critical hit
        // -4 -- resist

        switch (_value)
        {
            case 0:
                _textMesh.text = "miss";
                break;
            case -1:
                _textMesh.text = "shattered";
                break;
            case -2:
                _textMesh.text = "blocked";
                break;
            case -3:
                _textMesh.text = "critical!";
                break;
            case -4:
                _textMesh.text = "resist";
                break;
        }

        if (_textMesh.colorGradientPreset ==
            _floatGradients[4])
        {
            _textMesh.text = string.Format("+{0} EXP", _value);
        }
    }

    void Handle_FloatValueSineMovement()
    {
        // The drift runs only for _sineRotationTimer seconds after a reset, 0.85 by default.
        if (_currentSineRotationSpeed > 0)
        {
            _currentSineRotationSpeed -= Time.deltaTime;
        }
        else
        {
            return;
        }

        // Each frame adds a point on a circle of radius _sineRotationRadius, phased by Time.time,
        // to the current position, so the offsets build up into a looping drift.
        _setNumberContainer.transform.localPosition =
            new Vector3(
                _sineRotationRadius
            * Mathf.Cos(Time.time * _sineRotationSpeed)
            + _setNumberContainer.transform.localPosition.x,
                _sineRotationRadius
            * Mathf.Sin(Time.time * _sineRotationSpeed)
            + _setNumberContainer.transform.localPosition.y,
                _setNumberContainer.transform.localPosition.z);
    }

    void Handle_FloatValueDisplay()
    {
        // Return Pool
        if (_returnToPoolTime > 0)
        {
            _returnToPoolTime -= Time.deltaTime;
        }
        else
        {
            // With the defaults, the popup lives 1.25 s, starts shrinking at 0.45 s and rises from
            // 0.35 s.
            PoolManager._current.Init_ReturnObjectToContainer(gameObject);
        }

        // Handle Float Value Display
        if (_displayTimer <= 0)
        {
            _lerpScaler.setScale = new
                Vector3(0, 12.5F, 12.5f);
        }
        else
        {
            _displayTimer -= Time.deltaTime;
        }

        // Handle Speed Time
        if (_speedTime >= _speedTimeSet)
        {
            // The container rises at 4.5 units per second along its own up axis.
            _setNumberContainer.Translate(_floatTextSpeed * Time.deltaTime * Vector3.up,
     Space.Self);
        }
        else
        {
            _speedTime += Time.deltaTime;
        }
    }

    void Handle_FollowPosition()
    {
        if (!_setFollowObject)
        {
            return;
        }

        Vector3 _followPos = _setFollowObject.position;
        _followPos.y = _setFollowObject.position.y + 0.85f;
        // A factor of 7.95 × deltaTime closes about 13% of the gap per frame at 60 fps, so the
        // popup trails the target smoothly.
        transform.position =
            Vector3.Lerp(transform.position,
            _followPos, 7.95f * Time.deltaTime);
    }
}
