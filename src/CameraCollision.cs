/*
 * Moves the camera along dollyDir from its parent. Each frame it shortens the distance when a
 * Ground-layer collider lies between the parent and the fully zoomed-out point, then eases toward
 * that distance. The scroll wheel changes maxDistance unless the player is in the UI, in chat or
 * buffering.
 */
using UnityEngine;

public class CameraCollision : MonoBehaviour {
    public float minDistance = 1.0f;
    public float maxDistance = 4.0f;
    public float smooth = 10.0f;
    public Vector3 dollyDir;
    public float loggedDistance;
    public float step = 0.9f;
    public float distance;
    private RaycastHit hit;

	private void Awake() => distance = transform.localPosition.magnitude;
	/// <summary>
	/// Overrides the inspector value of maxDistance with 25.
	/// </summary>
	private void Start() => maxDistance = 25;

    public bool Handle_DetectGroundLayer() {
        LayerMask layer = LayerMask.GetMask("Ground");

        var endPos = transform.parent.TransformPoint(dollyDir * maxDistance);
        
        if (Physics.Linecast(transform.parent.position, endPos, out hit, layer, QueryTriggerInteraction.Ignore)) {
            return true;
        } else {
            return false;
        }
    }

    void Update() {
        if (!Player._mainPlayer) { return; }
        
        Handle_ScrollZoom();

        // Keeps the zoom limit within -2 to 60.
        if (maxDistance > 60) { maxDistance = 60; }
        if (maxDistance <= -2) { maxDistance = -2; }

        if (Handle_DetectGroundLayer()) {
            // A hit 10 units away gives 9, which is then clamped into the range minDistance to
            // maxDistance.
            distance = Mathf.Clamp(step * hit.distance, minDistance, maxDistance);
        }
        else {
            distance = maxDistance;
        }

        transform.localPosition = Vector3.Lerp(transform.localPosition, dollyDir * distance, Time.deltaTime * smooth);
    }


    void Handle_ScrollZoom() {
        if (Player._mainPlayer._inUI) { return; }
        if (Player._mainPlayer._inChat) { return; }
        if (Player._mainPlayer._bufferingStatus) { return; }

        var v = Input.GetAxis("Mouse ScrollWheel");

		if (v == 0) { return; }
        
        // A scroll value of 0.1 adds 3.55 units.
        maxDistance += v * 35.5f;
    }
}
