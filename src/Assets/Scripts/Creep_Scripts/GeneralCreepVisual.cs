using UnityEngine;

[System.Serializable] public class GeneralCreepVisual {
    // This is for detail elements attached to the creep object...
    public float _creepVisualScale = 1f; // Creep Mesh Scale.
    public float _creepHurtCloudScale = 1f; // Used to scale Smog Particle object.

    [Header("Camera / UI")]
    public bool _showHealthBar = true; // Enabled or Disable health bar target objects.
    public float _healthBarYPosition = 2.5f;
    public Vector3 _healthBarSize = Vector3.one;
    public float _targeterOffset = 2.5f;
    public float _lockonArrowOffset = 8.5f;
    public float _aggroiconYPosition = 6.5f;
    public float _lockOnCameraYPositionOffset = 4.25f;
    
    [Header("Blood Colors")]
    public Color _creepBloodColor = Color.red;
    public Color _creepBloodSubColor = new Color(1f, 0f, 1f, 0.45f);
    public Color _creepGibColor = Color.red;
    public Color _creepGibSubColor = new Color(1f, 0f, 1f, 0.45f);
}
