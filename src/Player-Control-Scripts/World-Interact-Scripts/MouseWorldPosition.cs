/*
 * Each frame, casts a ray from the main camera through the mouse cursor and, on a hit, places a
 * display indicator just above the hit point. It tints the indicator with a confirm or deny color
 * and sets _isConfirm to match. The checks run in a fixed order: reset to confirm, then the
 * optional distance-from-player deny, then the surface-slope deny, so any check that fails leaves
 * the indicator denied. All thresholds and colors come from _IP, and the static _current exposes
 * the instance.
 */
using UnityEngine;

public class MouseWorldPosition : MonoBehaviour
{
    [Header("Indicator Mouse World Positioner")]
    [SerializeField] private Transform _displayObj = null;
    [SerializeField] private Renderer _objRend = null;

    public static MouseWorldPosition _current { get; private set; }
    public SkillIndicator_Parameters _IP;

    public bool _isConfirm = false;

    private RaycastHit hitData;
    private Ray ray;
    Vector3 worldPosition;
    float _distanceFromPlayer = 0f;

    Vector3 _normal;

    private void Awake()
    {
        // _current is overwritten by whichever instance runs Awake last.
        _current = this;

        // The indicator stays hidden until the first raycast hit.
        _objRend.enabled = false;
    }

    private void Update()
    {
        if (!Player._mainPlayer) return;
        if (!GameManager._current) { return; }

        // While the player is buffering, the indicator is parented to the player; otherwise it is
        // detached to world space.
        if (Player._mainPlayer._bufferingStatus) { transform.SetParent(Player._mainPlayer.transform); }
        if (!Player._mainPlayer._bufferingStatus) { transform.SetParent(null); }



        // The raycast goes through the physics scene of this object's own scene, so it only hits
        // colliders in that scene.
        PhysicsScene physicsScene = gameObject.scene.GetPhysicsScene();

        ray = CameraFunction._current._mainCamera.ScreenPointToRay(Input.mousePosition);
        // The ray reaches at most 1000 units and only hits layers in _IP.layerMask.
        if (physicsScene.Raycast(ray.origin, ray.direction, out hitData, 1000f, (int) _IP.layerMask))
        {
            _objRend.enabled = true;

            // The indicator is lifted 0.5 units above the surface point.
            worldPosition = (hitData.point) + new Vector3(0, 0.5f, 0);
            _normal = hitData.normal;


            //Return to default color
            _objRend.material.SetColor("_TintColor", _IP._confirmColor);
            _isConfirm = true;


            if (_IP._measureDistanceFromPlayer)
            {
                _distanceFromPlayer = Vector3.Distance(_displayObj.position, Player._mainPlayer.transform.position);
                if (_distanceFromPlayer >= _IP._distanceToDeny)
                {
                    _objRend.material.SetColor("_TintColor", _IP._denyColor);
                    _isConfirm = false;
                }
            }
            // This check and the next deny steep surfaces. With a clamp x of 0.5, a normal of
            // (0.7, 0.7, 0) fails because 0.7 >= 0.5, while a flat floor normal of (0, 1, 0)
            // passes when both clamp components are positive.
            if (hitData.normal.z <= -_IP._clampAngleAxis.z || hitData.normal.x <= -_IP._clampAngleAxis.x)
            {
                _objRend.material.SetColor("_TintColor", _IP._denyColor);
                _isConfirm = false;
            }
            if (hitData.normal.z >= _IP._clampAngleAxis.z || hitData.normal.x >= _IP._clampAngleAxis.x)
            {
                _objRend.material.SetColor("_TintColor", _IP._denyColor);
                _isConfirm = false;
            }

            // With snapping on, the indicator's forward axis is turned along the surface normal.
            if (_IP._snapAngle) _displayObj.SetPositionAndRotation(worldPosition, Quaternion.LookRotation(_normal));
            if (!_IP._snapAngle) _displayObj.position = worldPosition;
        }
        else
        {
            _objRend.enabled = false;
        }

    }

}
