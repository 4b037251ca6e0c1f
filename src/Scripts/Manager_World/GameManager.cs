/*
 * Loads every item, race, class, creep and combat element asset under Resources once in Awake, and
 * indexes each kind by its name field. The Locate methods are then dictionary lookups that give
 * null for an unknown or null name. Awake also sets _current and loads the StatLogics asset from
 * Resources when none is assigned. The class also spawns networked item or currency drops into a
 * chosen scene and sets up pooled floating numbers over networked objects.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
//The GameManager serves the game's data (items, races, classes, creeps, combat elements and the stat logics) by name.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager _current;
    public static float _globalGravity = -9.81f;

    [Header("Game Logics")]
    public StatLogics _statLogics = null;
    public LatencyBuffers[] _latencyBuffers = new LatencyBuffers[0];

    [Header("Floating Text")]
    [SerializeField] private GameObject _floatingTextObject = null;

    [HideInInspector] public MapInstance _loadedHubScene = null;

    private readonly Dictionary<string, ScriptableItem> _cachedScriptableItems = new Dictionary<string, ScriptableItem>();
    private readonly Dictionary<string, ScriptablePlayerRace> _cachedScriptableRaces = new Dictionary<string, ScriptablePlayerRace>();
    private readonly Dictionary<string, ScriptablePlayerBaseClass> _cachedScriptableClasses = new Dictionary<string, ScriptablePlayerBaseClass>();
    private readonly Dictionary<string, ScriptableCreep> _cachedScriptableCreeps = new Dictionary<string, ScriptableCreep>();
    private readonly Dictionary<string, ScriptableCombatElement> _cachedScriptableCombatElements = new Dictionary<string, ScriptableCombatElement>();

    private void Awake()
    {
        _current = this;

        if (!_statLogics)
            _statLogics = Resources.Load<StatLogics>("_statLogics");

        // TryAdd keeps the first asset loaded under a given name and silently skips any later one
        // with the same name, so LoadAll's order decides which of two same-named items is served.
        foreach (ScriptableItem _item in Resources.LoadAll<ScriptableItem>("")) _cachedScriptableItems.TryAdd(_item._itemName, _item);
        foreach (ScriptablePlayerRace _race in Resources.LoadAll<ScriptablePlayerRace>("")) _cachedScriptableRaces.TryAdd(_race._raceName, _race);
        foreach (ScriptablePlayerBaseClass _class in Resources.LoadAll<ScriptablePlayerBaseClass>("")) _cachedScriptableClasses.TryAdd(_class._className, _class);
        foreach (ScriptableCreep _creep in Resources.LoadAll<ScriptableCreep>("")) _cachedScriptableCreeps.TryAdd(_creep._creepName, _creep);
        foreach (ScriptableCombatElement _element in Resources.LoadAll<ScriptableCombatElement>("")) _cachedScriptableCombatElements.TryAdd(_element._elementName, _element);
    }

    public ScriptableItem LocateItem(string _tag) => Locate(_cachedScriptableItems, _tag);
    public ScriptablePlayerRace LocateRace(string _tag) => Locate(_cachedScriptableRaces, _tag);
    public ScriptablePlayerBaseClass LocateClass(string _tag) => Locate(_cachedScriptableClasses, _tag);
    public ScriptableCreep LocateCreep(string _tag) => Locate(_cachedScriptableCreeps, _tag);
    public ScriptableCombatElement LocateCombatElement(string _tag) => Locate(_cachedScriptableCombatElements, _tag);

    private static T Locate<T>(Dictionary<string, T> _cache, string _tag) where T : class
    {
        // The null check comes first because Dictionary.TryGetValue throws on a null key; the
        // class constraint is what allows returning null.
        return _tag != null && _cache.TryGetValue(_tag, out T _found) ? _found : null;
    }

    // Spawns an item (or currency, when _currencyAmount > 0) object on the server, in the given scene, tagged to a player.
    public void SpawnItemObject(ItemStruct _itemStruct, NetworkIdentity _taggedID, Vector3 _position, int _currencyAmount, Scene _scene)
    {
        GameObject _newItemObj = Instantiate(AtlyssNetworkManager._current._networkObjectLibrary._itemObject, _position, Quaternion.identity);
        // An invalid Scene, such as default(Scene), leaves the object in the active scene, where
        // Instantiate put it.
        if (_scene.IsValid()) SceneManager.MoveGameObjectToScene(_newItemObj, _scene);

        ItemObject _itemObject = _newItemObj.GetComponent<ItemObject>();
        _itemObject._itemStruct = _itemStruct;
        _itemObject._statStruct = _itemStruct._statStruct;
        _itemObject._taggedID = _taggedID;
        _itemObject._currencyDropAmount = _currencyAmount;

        // NetworkServer.Spawn needs an active server, so this method is for server code.
        NetworkServer.Spawn(_newItemObj);
    }

    // Shows a floating number over _followObj; _floatSpeed is how fast it rises, _popScale the size it pops in at.
    public FloatingValue Spawn_FloatingText(int _value, NetworkIdentity _followObj, FloatTextColor _floatTextColor, float _floatSpeed, float _popScale)
    {
        // A pooled object may carry values from an earlier use, so value, speed, follow target,
        // colour and scale are all set on each call; the position is moved only when there is an
        // object to follow.
        GameObject _floatObj = PoolManager._current.GenerateObject(_floatingTextObject, "floatText", 0f);
        FloatingValue _floatValue = _floatObj.GetComponent<FloatingValue>();

        _floatValue._value = _value;
        _floatValue._floatTextSpeed = _floatSpeed;
        _floatValue._setFollowObject = _followObj ? _followObj.transform : null;
        // The number appears 0.85 units above the followed object's origin.
        if (_followObj) _floatObj.transform.position = _followObj.transform.position + Vector3.up * 0.85f;
        // The enum value indexes _floatGradients, so that array needs an entry for every
        // FloatTextColor value, in enum order.
        _floatValue._textMesh.colorGradientPreset = _floatValue._floatGradients[(int)_floatTextColor];
        _floatValue._lerpScaler.transform.localScale = Vector3.one * _popScale;

        return _floatValue;
    }
}
