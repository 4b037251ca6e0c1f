/*
 * Each LateUpdate turns the rig from accumulated yaw and pitch values. It also eases the rig
 * toward the main player's position plus an offset. Nothing moves while there is no main player.
 */
using UnityEngine;
using MilkShake;

/// <summary>
//The CameraFunction rig holds the main camera: it follows the local player and turns with the mouse axes.
/// </summary>
public class CameraFunction : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so if several rigs exist, the last one to wake is the one kept.
    /// </summary>
    public static CameraFunction _current;

    [Header("Cameras")]
    public Camera _mainCamera = null;
    public Camera _UICamera = null;

    [Header("Camera Shake")]
    public Shaker MyShaker = null;
    public ShakePreset ShakePreset = null;

    [Header("Camera Control")]
    public Vector3 positionAdjust = Vector3.zero;
    public float inputSensitivity = 5.0f;
    public float step = 15.0f;
    public float clampAngle = 80.0f;
    public bool unlockedCamera = false;

    public float _RotY = 0f;
    public float _RotX = 0f;

    private void Awake() => _current = this;

    private void LateUpdate()
    {
        if (!Player._mainPlayer) { return; }

        // Look input only accumulates while the camera is locked, the player has no UI open and an
        // input manager exists; the rotation below still applies every frame.
        if (!unlockedCamera && !Player._mainPlayer._inUI && InputControlManager.current)
        {
            _RotY += InputControlManager.current.altHoriz_input * inputSensitivity;
            // Pitch is clamped: with clampAngle 80 it stays within -80 to 80 degrees, while yaw is
            // left unbounded.
            _RotX = Mathf.Clamp(_RotX - InputControlManager.current.altVert_input * inputSensitivity, -clampAngle, clampAngle);
        }

        transform.rotation = Quaternion.Euler(_RotX, _RotY, 0f);
        // Lerp by step times deltaTime: with step 15 at 60 fps the rig closes a quarter of the
        // remaining gap each frame.
        transform.position = Vector3.Lerp(transform.position, Player._mainPlayer.transform.position + positionAdjust, step * Time.deltaTime);
    }
}
