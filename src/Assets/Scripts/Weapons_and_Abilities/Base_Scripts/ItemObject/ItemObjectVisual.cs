/*
 * Drives the client-side look of a dropped item or currency pickup. Awake hides every mesh and
 * container, then Apply_ItemObjectVisual turns on one display and sets the name text and colour.
 * That display is a currency mesh chosen by amount, an equipment mesh textured from the item
 * asset, or a sprite icon. Each frame, Update culls the visuals when the local player is in
 * another scene, tints the sprite by tag ownership, optionally pulls the object toward the picking
 * player, and fades the tag. The trigger then hides everything once that player touches it, and
 * the synced flash flag blinks the containers between render layers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using UnityEngine.UI;

public class ItemObjectVisual : NetworkBehaviour
{
    /// <summary>
    /// Shader property IDs are looked up once, so the many SetFloat calls below skip string
    /// lookups.
    /// </summary>
    private static readonly int _HUE = Shader.PropertyToID("_Hue");
    private static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    private static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    private static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    private static readonly int _TINT = Shader.PropertyToID("_ColorTint");
    
    
    [Header("Item Object Nametag")]

    public Text _itemNameText = null;

    [SerializeField] private NameTagElement _nameTagElement = null;

    [SerializeField] private float _distanceToShowTag = 8.95f;

    [Header("Item Object Visual")]
    public GameObject _itemVisualObject = null;

    public ParticleSystem _itemObjectParticle = null;

    /// <summary>
    /// Mirror runs OnChangeFlashItemMesh on clients when the server changes this flag. While it is
    /// true, FlashObject keeps looping and Handle_ItemPickupVisual stops resetting child layers to
    /// Default.
    /// </summary>
    [SyncVar(hook = nameof(OnChangeFlashItemMesh))]
    public bool _flashItemMesh = false;
    /// <summary>
    /// When set, Handle_ItemPickupVisual makes the rigidbody kinematic and moves the object toward
    /// the picking player's transform every frame.
    /// </summary>
    public bool _followPlayerOnPickup = false;

    private ItemObject _itemObject;
    
    [Header("Sprite Icon Visual")]
    [SerializeField] private GameObject _spriteVisualContainer = null;
    [SerializeField] private SpriteRenderer _itemVisualSpriteRend = null;
    [SerializeField] public GameObject _itemVisualMeshObject = null;
    /// <summary>
    /// This is the fraction lerped toward clear per frame once the item is picked up. It is not
    /// scaled by deltaTime, so 0.02 fades faster at higher frame rates.
    /// </summary>
    [SerializeField] private float _pickupFadeSpeed = 0.02f;

    [Header("Equip Display Visual")]
    [SerializeField] private GameObject _equipMeshVisualContainer = null;

    [SerializeField] private MeshRenderer _chestPieceMeshObject = null;
    [SerializeField] private MeshRenderer _armsMeshObject = null;
    [SerializeField] private MeshRenderer _robeSkirtObject = null;
    [SerializeField] private MeshRenderer _baseLeggingsMeshObject = null;
    [SerializeField] private MeshRenderer _lowerLeggingsMeshObject = null;

    [Space]
    [SerializeField] private MeshRenderer _weaponMeshObject = null;

    [Header("Currency Display Visual")]
    [SerializeField] private GameObject _currencyMeshVisualContainer = null;
    [SerializeField] private GameObject[] _currencyMeshes = null;

    /// <summary>
    /// The name colour is picked from the rarity colour table in _Handle_EquipmentTooltips.
    /// </summary>
    private Color _setItemRarityColor;

    /// <summary>
    /// Starts with every currency mesh, armor piece, weapon mesh and container hidden, so the later
    /// Apply call only has to enable the one display it wants. Every serialized reference used here
    /// must be assigned.
    /// </summary>
    private void Awake() 
    {
        // The ItemObject on the same GameObject supplies the item, amount, tag and pickup state
        // read throughout this class.
        this._itemObject = base.GetComponent<ItemObject>();

        for (int i = 0; i < this._currencyMeshes.Length; i++) 
        {
            this._currencyMeshes[i].SetActive(false);
        }

        this._chestPieceMeshObject.gameObject.SetActive(false);
        this._armsMeshObject.gameObject.SetActive(false);
        this._robeSkirtObject.gameObject.SetActive(false);
        
        this._baseLeggingsMeshObject.gameObject.SetActive(false);
        this._lowerLeggingsMeshObject.gameObject.SetActive(false);

        this._weaponMeshObject.gameObject.SetActive(false);

        this._spriteVisualContainer.SetActive(false);
        this._equipMeshVisualContainer.SetActive(false);
        this._currencyMeshVisualContainer.SetActive(false);

        // Cached once for Handle_ItemObjAudio, which toggles these sources every frame.
        this._aSrcCache = GetComponentsInChildren<AudioSource>();
    }

    private void Update() 
    {
        this.Handle_ItemPickupVisual();
        this.Handle_ItemObjAudio();
    }

    /// <summary>
    /// Enables each cached audio source only while the local player is in this object's scene, so
    /// drops in other loaded scenes stay silent. Returns early when there is no local player.
    /// </summary>
    [ClientCallback]
    private void Handle_ItemObjAudio() 
    {
        if(!NetworkClient.active || !Player._mainPlayer) 
        {
            return;
        }

        for (int i = 0; i < this._aSrcCache.Length; i++) 
        {
            this._aSrcCache[i].enabled = Player._mainPlayer.gameObject.scene == this.gameObject.scene;
        }
    }

    /// <summary>
    /// Toggles the three containers' layers between the cull layer and Default every 0.035 s. The
    /// do-while always runs one full cycle and only stops after a cycle in which the flag reads
    /// false, so clearing the flag ends on Default.
    /// </summary>
    IEnumerator FlashObject() 
    {
        LayerMask _standardRender = LayerMask.NameToLayer("Default");
        LayerMask _cullLayer = LayerMask.NameToLayer("Cull Object Render");

        do
        {   
            this._spriteVisualContainer.layer = _cullLayer;
            this._equipMeshVisualContainer.layer = _cullLayer;
            this._currencyMeshVisualContainer.layer = _cullLayer;

            yield return new WaitForSeconds(0.035f);

            this._spriteVisualContainer.layer = _standardRender;
            this._equipMeshVisualContainer.layer = _standardRender;
            this._currencyMeshVisualContainer.layer = _standardRender;
            
            yield return new WaitForSeconds(0.035f);

        } while(this._flashItemMesh);
    }

    /// <summary>
    /// Only a change to true starts the coroutine; a change to false is left to the loop condition.
    /// </summary>
    private void OnChangeFlashItemMesh(bool oldBool, bool newBool)
    {
        if (newBool) 
        {
            StartCoroutine("FlashObject");
        }
    }

    /// <summary>
    /// Chooses between the currency and equipment displays. Any drop amount above zero is shown as
    /// currency, so zero or negative amounts take the item path.
    /// </summary>
    [ClientCallback]
    public void Apply_ItemObjectVisual() 
    {
        if(!NetworkClient.active) 
        {
            return;
        }

        bool _moneyValueFound = this._itemObject._currencyDropAmount > 0; 

        if (!_moneyValueFound) 
        {
            _Handle_EquipmentTooltips();
            
        } else 
        {
            _Handle_CurrencyTooltips();
        }
    }

    /// <summary>
    /// Enables the equipment container and configures one mesh set. The checks compare exact
    /// runtime types, so any type other than these three matches no branch and leaves only the
    /// empty container visible.
    /// </summary>
    [ClientCallback]
    private void Apply_EquipmentDisplayParams() 
    {
        if(!NetworkClient.active) 
        {
            return;
        }

        this._equipMeshVisualContainer.SetActive(true);
        
        if (_itemObject._foundItem.GetType() == typeof(ScriptableChestpiece)) 
        {
            ScriptableChestpiece _CP = (ScriptableChestpiece)_itemObject._foundItem;

            // Arms and skirt are shown conditionally, but their materials below still get the same
            // texture and colour values.
            if (_CP._textureArms) 
            {
                _armsMeshObject.gameObject.SetActive(true);
            }

            if (_CP._robeSkirtIndex > 0) 
            {
                _robeSkirtObject.gameObject.SetActive(true);
            }

            this._chestPieceMeshObject.gameObject.SetActive(true);
            // Reading .material gives each renderer its own material instance, so these settings
            // do not change other objects sharing the asset's material.
            _chestPieceMeshObject.material.mainTexture = _CP._armorTexture;
            _chestPieceMeshObject.material.SetFloat(_HUE, _CP._colorAdjustParams._hue);
            _chestPieceMeshObject.material.SetFloat(_BRIGHTNESS, _CP._colorAdjustParams._brightness);
            _chestPieceMeshObject.material.SetFloat(_CONTRAST, _CP._colorAdjustParams._contrast);
            _chestPieceMeshObject.material.SetFloat(_SATURATION, _CP._colorAdjustParams._saturation);

            _armsMeshObject.material.mainTexture = _CP._armorTexture;
            _armsMeshObject.material.SetFloat(_HUE, _CP._colorAdjustParams._hue);
            _armsMeshObject.material.SetFloat(_BRIGHTNESS, _CP._colorAdjustParams._brightness);
            _armsMeshObject.material.SetFloat(_CONTRAST, _CP._colorAdjustParams._contrast);
            _armsMeshObject.material.SetFloat(_SATURATION, _CP._colorAdjustParams._saturation);

            _robeSkirtObject.material.mainTexture = _CP._armorTexture;
            _robeSkirtObject.material.SetFloat(_HUE, _CP._colorAdjustParams._hue);
            _robeSkirtObject.material.SetFloat(_BRIGHTNESS, _CP._colorAdjustParams._brightness);
            _robeSkirtObject.material.SetFloat(_CONTRAST, _CP._colorAdjustParams._contrast);
            _robeSkirtObject.material.SetFloat(_SATURATION, _CP._colorAdjustParams._saturation);
            
            return;
        }

        if (_itemObject._foundItem.GetType() == typeof(ScriptableLeggings)) 
        {
            ScriptableLeggings _Leg = (ScriptableLeggings)_itemObject._foundItem;

            // Lower leggings stay hidden when only the upper leg is textured; the base leggings
            // mesh is always shown.
            if (!_Leg._textureUpperLegOnly) 
            {
                _lowerLeggingsMeshObject.gameObject.SetActive(true);
            }

            
            this._baseLeggingsMeshObject.gameObject.SetActive(true);
            
            
            _baseLeggingsMeshObject.material.mainTexture = _Leg._armorTexture;
            _baseLeggingsMeshObject.material.SetFloat(_HUE, _Leg._colorAdjustParams._hue);
            _baseLeggingsMeshObject.material.SetFloat(_BRIGHTNESS, _Leg._colorAdjustParams._brightness);
            _baseLeggingsMeshObject.material.SetFloat(_CONTRAST, _Leg._colorAdjustParams._contrast);
            _baseLeggingsMeshObject.material.SetFloat(_SATURATION, _Leg._colorAdjustParams._saturation);

            _lowerLeggingsMeshObject.material.mainTexture = _Leg._armorTexture;
            _lowerLeggingsMeshObject.material.SetFloat(_HUE, _Leg._colorAdjustParams._hue);
            _lowerLeggingsMeshObject.material.SetFloat(_BRIGHTNESS, _Leg._colorAdjustParams._brightness);
            _lowerLeggingsMeshObject.material.SetFloat(_CONTRAST, _Leg._colorAdjustParams._contrast);
            _lowerLeggingsMeshObject.material.SetFloat(_SATURATION, _Leg._colorAdjustParams._saturation);

            return;
        }

        if (_itemObject._foundItem.GetType() == typeof(ScriptableWeapon)) 
        {
            ScriptableWeapon _weap = (ScriptableWeapon)_itemObject._foundItem;

            this._weaponMeshObject.gameObject.SetActive(true);
            // The weapon asset supplies the mesh as well as the texture, replacing the filter's
            // current mesh.
            this._weaponMeshObject.GetComponent<MeshFilter>().mesh = _weap.weaponMesh;

            this._weaponMeshObject.material.mainTexture = _weap.weaponTexture;
            _weaponMeshObject.material.SetFloat(_HUE, _weap._textureColorAdjust._hue);
            _weaponMeshObject.material.SetFloat(_BRIGHTNESS, _weap._textureColorAdjust._brightness);
            _weaponMeshObject.material.SetFloat(_CONTRAST, _weap._textureColorAdjust._contrast);
            _weaponMeshObject.material.SetFloat(_SATURATION, _weap._textureColorAdjust._saturation);

            return;
        }
    }

    /// <summary>
    /// Set once the pickup effect has played, so OnTriggerEnter fires its effect only once.
    /// </summary>
    private bool _triggerEntered;

    /// <summary>
    /// Per-frame visual upkeep. The name tag is handled before the main-player check because
    /// _Handle_NameTag itself hides the tag when there is no local player.
    /// </summary>
    [ClientCallback]
    private void Handle_ItemPickupVisual() 
    {
        if(!NetworkClient.active) 
        {
            return;
        }

        LayerMask _standardRendering = LayerMask.NameToLayer("Default");
        LayerMask _cullLayer = LayerMask.NameToLayer("Cull Object Render");

        // This includes the visual object's own transform as well as all of its descendants.
        Transform[] _visualChildren = this._itemVisualObject.GetComponentsInChildren<Transform>();

        _Handle_NameTag();

        if (!Player._mainPlayer) 
        {
            return;
        }

        // Drops in a different scene from the local player are moved wholesale to the cull layer
        // and skip the follow and tint steps.
        if (Player._mainPlayer.gameObject.scene != this.gameObject.scene) 
        {
            for (int i = 0; i < _visualChildren.Length; i++) 
            {
                _visualChildren[i].gameObject.layer = _cullLayer;
            }

            return;
        }

        // While flashing, layers are left to FlashObject instead of being reset to Default here.
        if (!this._flashItemMesh) 
        {
            for (int i = 0; i < _visualChildren.Length; i++) 
            {
                _visualChildren[i].gameObject.layer = _standardRendering;
            }
        }

        if (this._followPlayerOnPickup) 
        {
            _itemObject._rb.isKinematic = true;

            Vector3 _followDirection = _itemObject._playerPickupParentID.transform.position - base.transform.position;
            // The step length is the offset times 17.85 times deltaTime. A 2 unit gap at 0.016 s
            // moves about 0.57 units, so the approach slows as the gap shrinks.
            base.transform.Translate(_followDirection * 17.85f * Time.deltaTime);
        }

        // The tint eases at 0.25 × deltaTime per frame, about 0.004 at 60 fps. It goes grey when
        // another player holds the tag, and white for the local player or an untagged drop not yet
        // picked up.
        if (_itemObject._taggedID) 
        {  
            if (_itemObject._taggedID != Player._mainPlayer.netIdentity)  
            {
                _itemVisualSpriteRend.color = Color.Lerp(_itemVisualSpriteRend.color, Color.grey, 0.25f * Time.deltaTime);
            } else 
            {
                _itemVisualSpriteRend.color = Color.Lerp(_itemVisualSpriteRend.color, Color.white, 0.25f * Time.deltaTime);
            }
        } else if (!_itemObject._isPickedUp) 
        {
            _itemVisualSpriteRend.color = Color.Lerp(_itemVisualSpriteRend.color, Color.white, 0.25f * Time.deltaTime);
        }
    }

    /// <summary>
    /// Fires once, when a collider under the picking player's NetworkIdentity touches the drop
    /// after it is marked picked up. It spawns the pooled coinPickup effect at this position, then
    /// hides all visuals.
    /// </summary>
    [ClientCallback]
    private void OnTriggerEnter(Collider other) 
    {
        if(!NetworkClient.active) 
        {
            return;
        }

        if (_triggerEntered) 
        {
            return;
        }

        // Searches upward from the collider, so child colliders of the player count as the player.
        NetworkIdentity _playerNetID = other.gameObject.GetComponentInParent<NetworkIdentity>();
        
        if (this._itemObject._playerPickupParentID == _playerNetID)
        {
            if (this._itemObject._isPickedUp) 
            {
                GameObject _coinPSys = PoolManager._current.GenerateObject(null, "coinPickup", 1.35f);
                _coinPSys.transform.position = base.transform.position;
                                
                this.Disable_AllVisuals();
                _triggerEntered = true;

                return;
            }
        }
    }

    /// <summary>
    /// Hides by moving every mesh, both rarity particle systems and the sprite container to the
    /// cull layer rather than deactivating them. It also turns off the first trail renderer found.
    /// </summary>
    [ClientCallback]
    private void Disable_AllVisuals() 
    {
        if(!NetworkClient.active) 
        {
            return;
        }

        LayerMask _cullLayer = LayerMask.NameToLayer("Cull Object Render");
        for (int i = 0; i < this._currencyMeshes.Length; i++) 
        {
            this._currencyMeshes[i].gameObject.layer = _cullLayer;
        }

        this._weaponMeshObject.gameObject.layer = _cullLayer;
        this._baseLeggingsMeshObject.gameObject.layer = _cullLayer;
        this._lowerLeggingsMeshObject.gameObject.layer = _cullLayer;
        this._chestPieceMeshObject.gameObject.layer = _cullLayer;
        this._armsMeshObject.gameObject.layer = _cullLayer;
        this._robeSkirtObject.gameObject.layer = _cullLayer;
        
        this._rareParticleEffect.gameObject.layer = _cullLayer;
        this._legendaryParticleEffect.gameObject.layer = _cullLayer;
        this._spriteVisualContainer.gameObject.layer = _cullLayer;
        
        this.GetComponentInChildren<TrailRenderer>().enabled = false;
    }

    [SerializeField] private ParticleSystem _rareParticleEffect;
    [SerializeField] private ParticleSystem _legendaryParticleEffect;

    /// <summary>
    /// The currency label reads "amount currencyName" in white. Thresholds are 200 for mesh 3, 100
    /// for mesh 2, 50 for mesh 1 and anything lower for mesh 0, so 120 shows mesh 2. The array
    /// needs at least four meshes.
    /// </summary>
    private void _Handle_CurrencyTooltips() 
    {
        this._itemNameText.color = Color.white;
        this._currencyMeshVisualContainer.SetActive(true);

        int _dropAmt = this._itemObject._currencyDropAmount;
        this._itemNameText.text = string.Format("{0} {1}", _dropAmt, GameManager._current._statLogics._currencyName);

        if (_dropAmt >= 200) 
        {
            this._currencyMeshes[3].SetActive(true);
            return;
        }
        
        if (_dropAmt >= 100) 
        {
            this._currencyMeshes[2].SetActive(true);
            return;
        }

        if (_dropAmt >= 50) 
        {
            this._currencyMeshes[1].SetActive(true);
            return;
        }

        if (_dropAmt < 50) 
        {
            this._currencyMeshes[0].SetActive(true);
            return;
        }
    }

    [Header("Audio")]
    private AudioSource[] _aSrcCache;
    /// <summary>
    /// Builds the item name label. Equipment with a modifier index above -1 and a non-null slot
    /// array gets the modifier's tag as a prefix and its rarity override; a Rare or Legendary
    /// override also plays the matching particle. Non-equipment shows the item icon sprite instead
    /// of a mesh.
    /// </summary>
    private void _Handle_EquipmentTooltips() 
    {
        if (!this._itemObject._foundItem) 
        {
            return;
        }

        // Starts from the item's base rarity; a modifier may replace it below.
        ItemRarity _itemRarity = this._itemObject._foundItem._itemRarity;

        string _modifierTag = "";
        if (this._itemObject._foundItem._isEquipmentItem) 
        {
            ScriptableEquipment _eqObj = (ScriptableEquipment)this._itemObject._foundItem;
            
            if (this._itemObject._itemStruct._modifierIndex > -1) 
            {
                if (_eqObj._equipModifierSlots != null) 
                {
                    // The trailing space separates the modifier tag from the item name.
                    _modifierTag = _eqObj._equipModifierSlots[this._itemObject._itemStruct._modifierIndex]._equipModifier._modifierTag + " ";
                    _itemRarity = _eqObj._equipModifierSlots[this._itemObject._itemStruct._modifierIndex]._equipModifier._rarityOverride;

                    switch(_itemRarity) 
                    {
                        case ItemRarity.Rare:
                            this._rareParticleEffect.Play();
                            break;
                        case ItemRarity.Legendary:
                            this._legendaryParticleEffect.Play();
                            break;
                    }
                }
            }

            this.Apply_EquipmentDisplayParams();

        } else {
            this._spriteVisualContainer.SetActive(true);
            this._itemVisualSpriteRend.sprite = this._itemObject._foundItem._itemIcon;
        }

        // The rarity enum's integer value indexes the colour table, so the table needs an entry
        // for every rarity used.
        _setItemRarityColor = GameManager._current._statLogics._itemRarityColors[(int)_itemRarity];

        this._itemNameText.color = _setItemRarityColor;
        this._itemNameText.text = _modifierTag + this._itemObject._foundItem._itemName;

        // For example, tag "Flaming ", name "Sword" and quantity 3 give "Flaming Sword (x3)".
        // Single items get no count.
        if (this._itemObject._itemStruct._quantity > 1) 
        {
            this._itemNameText.text += string.Format(" (x{0})", this._itemObject._itemStruct._quantity);
        }
    }

    /// <summary>
    /// Hides the tag when there is no local player, the player is in another scene, or the player
    /// is targeting an entity; otherwise it shows it. After pickup it clears the name text, hides
    /// the text's parent, and fades the sprite toward clear.
    /// </summary>
    private void _Handle_NameTag() 
    {
        if (!Player._mainPlayer) 
        {
            this._nameTagElement.gameObject.SetActive(false);
            return;
        }

        if (Player._mainPlayer.gameObject.scene != this.gameObject.scene) 
        {
            this._nameTagElement.gameObject.SetActive(false);
            print("the fuck");
            return;
        }

        if (Player._mainPlayer.GetComponent<PlayerTargeting>()._isTargetingEntity) 
        {
            this._nameTagElement.gameObject.SetActive(false);
            return;
        }

        this._nameTagElement.gameObject.SetActive(true);

        if (this._itemObject._isPickedUp) 
        {
            if (this._itemNameText.gameObject.activeInHierarchy) 
            {
                this._itemNameText.text = string.Empty;
                this._itemNameText.transform.parent.gameObject.SetActive(false);
            }

            this._itemVisualSpriteRend.color = Color.Lerp(this._itemVisualSpriteRend.color, Color.clear, this._pickupFadeSpeed);
        }
    }
}
