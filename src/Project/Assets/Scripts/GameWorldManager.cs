using UnityEngine;

/// <summary>
//The GameWorldManager runs the server's world clock (day and night); every MapInstance copies it.
/// </summary>
public class GameWorldManager : MonoBehaviour
{
    public static GameWorldManager _current;

    [Header("World Time")]
    public WorldTime _worldTime = WorldTime.DAY;
    public float _dayNightCycleSmooth = 0.65f;
    [SerializeField] private float _dayLength = 600f;
    [SerializeField] private float _nightLength = 300f;
    private float _currentWorldTime = 0f;

    private void Awake() => _current = this;

    private void Update()
    {
        _currentWorldTime += Time.deltaTime;
        if (_currentWorldTime < (_worldTime == WorldTime.DAY ? _dayLength : _nightLength)) { return; }

        _currentWorldTime = 0f;
        _worldTime = _worldTime == WorldTime.DAY ? WorldTime.NIGHT : WorldTime.DAY;
    }
}
