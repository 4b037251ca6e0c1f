using System;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public class TargetInfoDisplayManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last instance to wake replaces any earlier one.
    /// </summary>
    public static TargetInfoDisplayManager _current { get; private set; }

    [Header("Target Info Display")]
    public StatusEntity _setStatusEntityTarget = null;
    [SerializeField] private Transform _conditionIconContent = null;
    [SerializeField] private GameObject _conditionIconPrefab = null;
    public List<ConditionListDataEntry> _conditionDataEntries = new List<ConditionListDataEntry>();

    [Space]
    [SerializeField] private CanvasGroup _displayGroup = null;
    [SerializeField] private CanvasGroup _targetElementIconGroup = null;
    [Space]
    [SerializeField] private Text _targetNameField = null;
    [SerializeField] private Text _targetLevelCounter = null;
    [SerializeField] private Image _targetHealthFill = null;
    [SerializeField] private Image _targetElementIcon = null;

    private float _healthFillAmount = 0f;

    // --------------
    // INITIALIZATION
    // Singleton
    void Awake()
    {
        _current = this;

        // Hidden until a target is set.
        _displayGroup.alpha = 0f;
    }

    void Update()
    {
        Handle_TargetInfoDisplay();
    }

    void Handle_TargetInfoDisplay()
    {
        // The following is not useable if the player hasn't logged in yet.
        if (!Player._mainPlayer) return;

        // No status entity target selected.
        if (!_setStatusEntityTarget || Player._mainPlayer._currentPlayerCondition != PlayerCondition.Active)
        {
            _setStatusEntityTarget = null;
            _displayGroup.alpha = 0f;
            Clear_ConditionGrid();
        }
        else
        {
            _displayGroup.alpha = 1f;

            // Looking at a Player Status Entity
            if (_setStatusEntityTarget._isPlayer)
            {
                // If an entity is both player and creep, the creep branch runs second and its
                // values win.
                Player _player = _setStatusEntityTarget._isPlayer;

                Handle_PlayerStatusDisplay(_player);
            }

            // Looking at a Creep Status Entity
            if (_setStatusEntityTarget._isCreep)
            {
                Creep creep = _setStatusEntityTarget._isCreep;

                Handle_CreepStatusDisplay(creep);
            }

            // Add or remove appropriate Condition Icons in their display grid.
            if (_conditionDataEntries.Count != _setStatusEntityTarget._appliedConditions.Count
                || _conditionDataEntries.Exists(e => !_setStatusEntityTarget._appliedConditions.Contains(e._conditionData)))
            {
                // Clears the current condition data display grid.
                Clear_ConditionGrid();

                // Replenishes the condition data display grid with the current list of data.
                for (int i = 0; i < _setStatusEntityTarget._appliedConditions.Count; i++)
                {
                    // Add new Condition Icon Entries in grid.
                    Add_ConditionListEntry(_setStatusEntityTarget._appliedConditions[i]);
                }
            }

            // Constantly loops through the condition data grid, 
            // destroying those whose duration has ended.
            for (int i = _conditionDataEntries.Count - 1; i >= 0; i--)
            {
                // Destroys any condition data entries whose condition's duration has been exhausted.
                if (_conditionDataEntries[i]._conditionData._currentDuration <= 0f)
                {
                    Destroy(_conditionDataEntries[i].gameObject);
                    _conditionDataEntries.RemoveAt(i);
                }
            }
        }
    }

    // Handle Player Status Entity Display Data
    void Handle_PlayerStatusDisplay(Player _p)
    {
        // Get player's components to access variables.
        PlayerStats _ps = _p.GetComponent<PlayerStats>();

        // Target Name Field
        _targetNameField.text = _setStatusEntityTarget._isPlayer._nickname ?? "";

        // Target Level Counter
        _targetLevelCounter.text = $"{_ps._currentLevel}";

        // Target's Element Icon
        _targetElementIconGroup.alpha = 0f;

        // Target's Health Status
        _healthFillAmount = (float)_setStatusEntityTarget._currentHealth / (float)_ps._statStruct._maxHealth;
        // Float division: 45 health of 180 max gives 0.25, where integer division would give 0. A
        // zero max health gives infinity or NaN.
        _targetHealthFill.fillAmount = _healthFillAmount;
    }

    // Handle Creep Status Entity Display Data
    void Handle_CreepStatusDisplay(Creep _c)
    {
        // Target Name Field
        _targetNameField.text = _c._creepDisplayName ?? "";

        // Positive when the creep outranks the player. Bands: -5 or less lime, -4 to -1 #afff00, 0
        // yellow, 1 to 4 orange, 5 or more red. For example, creep 12 against player 10 gives 2,
        // shown orange.
        int levelDifference = _c._creepLevel - Player._mainPlayer.GetComponent<PlayerStats>()._currentLevel;

        // Target Level Counter
        if (levelDifference <= -1 && levelDifference > -5)
            _targetLevelCounter.text = $"<color=#afff00>{_c._creepLevel}</color>";

        if (levelDifference <= -5)
            _targetLevelCounter.text = $"<color=lime>{_c._creepLevel}</color>";

        if (levelDifference == 0)
            _targetLevelCounter.text = $"<color=yellow>{_c._creepLevel}</color>";

        if (levelDifference >= 1 && levelDifference < 5)
            _targetLevelCounter.text = $"<color=orange>{_c._creepLevel}</color>";

        if (levelDifference >= 5)
            _targetLevelCounter.text = $"<color=red>{_c._creepLevel}</color>";

        // Target's Element Icon
        if (_c._combatElement == null)
        {
            // A creep with no element shows the default element's icon.
            _targetElementIcon.sprite = GameManager._current._statLogics._defaultCombatElement._elementIcon;
        }
        else
        {
            _targetElementIcon.sprite = _c._combatElement._elementIcon;
        }

        _targetElementIconGroup.alpha = 1f;

        // Target's Health Status
        _healthFillAmount = (float)_setStatusEntityTarget._currentHealth / (float)_c._statStruct._maxHealth;
        _targetHealthFill.fillAmount = _healthFillAmount;
    }

    // --------------------
    // CONDITION DATA GRID
    // Constructs a new Condition Display Icon.
    public void Add_ConditionListEntry(ConditionData _conditionData)
    {
        GameObject newEntry = Instantiate(_conditionIconPrefab);
        // SetParent keeps the world position by default; the next line then sets it to zero.
        newEntry.transform.SetParent(_conditionIconContent);
        newEntry.transform.position = Vector3.zero;

        ConditionListDataEntry newEntryData = newEntry.GetComponent<ConditionListDataEntry>();
        newEntryData._conditionData = _conditionData;

        _conditionDataEntries.Add(newEntryData);
    }

    // Clears all existing Condition Display Icons.
    public void Clear_ConditionGrid()
    {
        if (_conditionDataEntries.Count <= 0) return;

        // Backwards, so RemoveAt never skips an entry.
        for (int i = _conditionDataEntries.Count - 1; i >= 0; i--)
        {
            Destroy(_conditionDataEntries[i].gameObject);
            _conditionDataEntries.RemoveAt(i);
        }
    }
}
