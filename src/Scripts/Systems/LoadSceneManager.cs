/*
 * Runs a loading-screen overlay made of a fading canvas group, particle effects, a dedicated
 * render camera and a physics-driven cursor steered by input. Init_LoadScreen starts a fade to
 * black, then uses timed Invoke calls to swap in the effects at 0.45 seconds and to unlock cursor
 * movement at 1.25 seconds. Disable_LoadScreen cancels those pending calls, stops the effects and
 * sets the canvas opaque so Update fades it back out. Update and FixedUpdate both read
 * _isLoadingScreen, and Update forces it off whenever no Mirror client is active.
 */
using UnityEngine;

public class LoadSceneManager : MonoBehaviour {

  #region Variable Declarations

  /// <summary>
  /// Assigned in Awake, so the last instance to wake becomes the shared reference.
  /// </summary>
  public static LoadSceneManager _current { get; private set; }

  [Header("Load Scene Management")]
  [SerializeField] Camera _renderLoadSceneCamera = null;
  [SerializeField] GameObject _loadConeEffectObject = null;
  [SerializeField] float _loadCursorSpeed = 35.65f;

  [SerializeField] CanvasGroup _fadeGroup = null;
  [SerializeField] AudioSource _aSrc = null;
  [SerializeField] ParticleSystem _loadSwirlEffect;
  [SerializeField] ParticleSystem _loadIcoEffect;
  [SerializeField] ParticleSystem _loadCursorEffect;
  [SerializeField] Rigidbody _loadCursorRb;

  [Header("Fade In / Out")]
  public bool _isLoadingScreen = false;
  public bool _loadInteractionBuffer = false;
  bool _fadeIn;

  #endregion Variable Declarations

  #region MonoBehaviour Functions

  void Awake() {
    _current = this;
    _fadeGroup.alpha = 0;
    // Disable_LoadScreen sets alpha back to 1, so the scene opens covered and fades out in about
    // 0.27 seconds (1 / 3.65).
    Disable_LoadScreen();
  }

  void Update() {

    #region Default Conditions

    // Checked every frame, so a load screen started without an active Mirror client is cleared on
    // the next Update.
    if (!Mirror.NetworkClient.active) {
      _isLoadingScreen = false;
      _loadConeEffectObject.SetActive(false);
    }

    #endregion Default Conditions

    Handle_FadeEffect();
  }

  void FixedUpdate() {

    #region Load Screen Conditions

    if (_isLoadingScreen) {
      if (_loadInteractionBuffer) {
        // Full horizontal input of 1 pushes the cursor with a force of 35.65 along x.
        Vector3 _loadMovement = new Vector3(InputControlManager.current.horiz_input, InputControlManager.current.vert_input, 0) * _loadCursorSpeed;
        _loadCursorRb.AddForce(_loadMovement);
        _aSrc.volume = Mathf.Lerp(_aSrc.volume, .65f, 1.5f * Time.deltaTime);
      }
      _loadConeEffectObject.SetActive(true);
    } else {
      // Parks the cursor at a fixed start point while hidden, so each new load screen begins from
      // the same spot.
      _loadCursorRb.position = new Vector3(0, 0, 8.75f);
      _loadCursorRb.velocity = Vector3.zero;
      _aSrc.volume = Mathf.Lerp(_aSrc.volume, 0, 3.5f * Time.deltaTime);
      _loadConeEffectObject.SetActive(false);
    }
    // Kinematic while hidden, so forces and gravity cannot drift the parked cursor.
    _loadCursorRb.isKinematic = !_isLoadingScreen;

    #endregion Load Screen Conditions
  }

  #endregion MonoBehaviour Functions

  #region Handle Load Screen

  void Handle_FadeEffect() {
    // CanvasGroup clamps alpha to 0–1, so repeated subtraction stops at 0 and repeated addition
    // stops at 1.
    if (!_isLoadingScreen) _fadeGroup.alpha -= 3.65f * Time.deltaTime;
    if (_fadeIn) _fadeGroup.alpha += 3.65f * Time.deltaTime;
  }

  public void Init_LoadScreen() {
    _fadeIn = true;
    _fadeGroup.alpha = 0;
    _isLoadingScreen = true;
    Invoke("LoadScreen_Effect", .45f);
    Invoke("AllowCursorMove", 1.25f);
  }

  void LoadScreen_Effect() {
    _fadeIn = false;
    // By 0.45 seconds the fade-in has reached 1, because 0.45 × 3.65 is about 1.64 and alpha is
    // clamped. Cutting alpha to 0 here reveals the load camera's render.
    _fadeGroup.alpha = 0;
    _renderLoadSceneCamera.enabled = true;
    _loadSwirlEffect.Play();
    _loadCursorEffect.Play();
    _loadIcoEffect.Play();
    GetComponent<Animator>().CrossFade("_animCtrl_loadScreenInit", 0, 0);
    _loadCursorRb.velocity = Vector3.zero;
  }

  void AllowCursorMove() => _loadInteractionBuffer = true;

  public void Disable_LoadScreen() {
    // Drops any pending LoadScreen_Effect or AllowCursorMove calls, so disabling mid-sequence
    // cannot restart the effects or unlock the cursor.
    CancelInvoke();
    _fadeIn = false;
    _loadSwirlEffect.Stop();
    _loadCursorEffect.Stop();
    _loadIcoEffect.Stop();
    _renderLoadSceneCamera.enabled = false;
    _isLoadingScreen = false;
    _loadInteractionBuffer = false;
    _fadeGroup.alpha = 1;
  }

  #endregion Handle Load Screen

}
