using UnityEngine;

public class PlayerGroundConstraint : MonoBehaviour
{
    // While this counts down the player is not held to the ground (a portal is moving it).
    public float _resetBuffer = 0f;

    public void Init_ResetConstraint(float _time) => _resetBuffer = _time;

    private void Update()
    {
        if (_resetBuffer > 0f) { _resetBuffer -= Time.deltaTime; }
    }
}
