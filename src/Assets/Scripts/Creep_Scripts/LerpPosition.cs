/*
 * Eases this object's local position toward the chosen entry of _localPositions every frame, and
 * does nothing while the index set by Apply_PositionIndex is out of range, as it is with the
 * default empty array.
 */
using UnityEngine;

public class LerpPosition : MonoBehaviour
{
    [SerializeField] private float _lerpSpeed = 4.5f;
    public Vector3[] _localPositions = new Vector3[0];
    private int _positionIndex = 0;

    public void Apply_PositionIndex(int _index) => _positionIndex = _index;

    private void Update()
    {
        if (_positionIndex < 0 || _positionIndex >= _localPositions.Length) { return; }
        // The blend factor is speed times frame time, so at 4.5 and 60 fps about 7.5% of the
        // remaining gap closes each frame, an easing that slows as it nears the target.
        transform.localPosition = Vector3.Lerp(transform.localPosition, _localPositions[_positionIndex], _lerpSpeed * Time.deltaTime);
    }
}
