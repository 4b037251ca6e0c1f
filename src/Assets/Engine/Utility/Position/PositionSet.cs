/*
 * Every frame, moves this object onto a target transform plus an offset, optionally copying the
 * target's rotation or the camera's yaw, then optionally turns it to face another transform or the
 * player; facing runs last and overrides any copied rotation.
 */
using UnityEngine;

public class PositionSet : MonoBehaviour {
	[Header("Transform Key")]
	public Transform target = null;
	public Transform LookDirection = null;
    public Vector3 positionAdjust = Vector3.zero;

	public bool SetRotation = false;
	public bool SetRotation_ToCameraRotation = false;
	public bool SetToPlayer = false;
	public bool lookAtPlayer = false;
	public bool useLocalPosition = false;
    
    private void Update () {
		if (SetToPlayer == true) {
     	   	// With no main player this frame, target keeps its previous value.
     	   	if (Player._mainPlayer) target = Player._mainPlayer.transform;
		}
        
		// Position Handles
		if (target) {
			if(!useLocalPosition) transform.position = (target.position + positionAdjust);
			else transform.localPosition = (target.position + positionAdjust);

			if (SetRotation == true) {
				transform.rotation = target.rotation;
			}

			if (SetRotation_ToCameraRotation == true) {
				// Only the camera's Y angle is kept; pitch and roll become zero.
				transform.localRotation = Quaternion.Euler(new Vector3(0, CameraFunction._current._RotY, 0));
			}

		}

		// Handles Cases That Don't Necessarily Need A "follow" Targets.
		if (LookDirection) {
			// LookDirection wins over lookAtPlayer when both are set.
			var relativePosition = LookDirection.position - transform.position;
				 transform.rotation = Quaternion.LookRotation(relativePosition.normalized);
		} else if (lookAtPlayer) {
			var relativePosition = Player._mainPlayer.transform.position - transform.position;
				 transform.rotation = Quaternion.LookRotation(relativePosition.normalized);
		}
    }
}
