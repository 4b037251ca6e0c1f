/*
 * Shows or hides a floating name tag and eases its size each frame, once a main player exists.
 * Visibility is set by moving the tag object between the "UI" layer and a culled layer, based on
 * distance to the main player. Size eases toward one of two fixed scales, based on distance to the
 * main camera. Clearing _enableNameTag forces the culled layer and skips scaling.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameTagElement : MonoBehaviour {
    [HeaderAttribute("In-Game Nametag Element")]
    public Text _nicknameText = null;
    [SerializeField] private GameObject _nameTagObject = null;
    [SerializeField] private Transform _nameTagScaleObject = null;
    /// <summary>
    /// The tag stays visible while the player is at or within _distanceToShowTag. A camera farther
    /// than _distanceToScaleTag picks the larger target scale.
    /// </summary>
    [SerializeField] private float _distanceToShowTag = 50.95f, _distanceToScaleTag = 30.5f;
    /// <summary>
    /// Update recomputes this every frame, so the inspector value is replaced on the first frame.
    /// </summary>
    [SerializeField] private bool _distanceDisableNameTag = true;
    public bool _enableNameTag = true;

    private void Update() {
        if(!Player._mainPlayer) { return; }

        if (!_enableNameTag) {
            _nameTagObject.layer = LayerMask.NameToLayer("Cull Object Render");
            return;
        }

        Player _mainPlayer = Player._mainPlayer;
        float playerDistance = Vector3.Distance(transform.position, _mainPlayer.transform.position);
        float cameraDistance = Vector3.Distance(transform.position, CameraFunction._current._mainCamera.transform.position);

        // Only a distance strictly greater hides the tag: 50.95 stays visible, 51 hides.
        _distanceDisableNameTag = (playerDistance > _distanceToShowTag) ? true : false;
        if (_distanceDisableNameTag == false) {
            _nameTagObject.layer = LayerMask.NameToLayer("UI");
        } else {
            _nameTagObject.layer = LayerMask.NameToLayer("Cull Object Render");
        }

        if(cameraDistance > _distanceToScaleTag) {
            // A factor of 8.5 * deltaTime closes part of the remaining gap each frame, about 14%
            // at 60 fps, so the scale eases rather than jumps.
            _nameTagScaleObject.localScale = Vector3.Lerp(_nameTagScaleObject.localScale, new Vector3(0.0205f, 0.0135f, 1), 8.5f * Time.deltaTime);

        } else {
            _nameTagScaleObject.localScale = Vector3.Lerp(_nameTagScaleObject.localScale, new Vector3(0.0115f, 0.0065f, 1), 8.5f * Time.deltaTime);
        }
    }
}
