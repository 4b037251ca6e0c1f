/*
 * Server-side loot for an interactable. Each ItemDrop entry is rolled against its chance and
 * spawned through GameManager 1.85 units above the object, and then one currency roll is spawned.
 * If rate and median allow it, a coroutine then spawns more currency rolls spaced over time. When
 * the last interactor's NetworkIdentity is present, it is passed with every spawn.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;
using Mirror;

[System.Serializable]
public class ItemDrop
{
    public ScriptableItem _item;
    [Range(0f, 1f)] public float _dropChance = 1f;
    [Range(1, 20)] public int _dropQuantity = 1;
}

public class ItemDropEntity : NetworkBehaviour
{
    #region Server

    [ServerCallback]
    public void Interactable_DropItems()
    {
        Server_DropItem(GetComponent<InteractTrigger>()._lastNetID);

        // Extra coin waves run only when rate and median are both positive. They come on top of
        // the single currency roll that Server_DropItem already made.
        if(_currencyRate > 0 && _currencyMedian > 0)
        {
            StartCoroutine(Init_CoinRate(_currencyRate, GetComponent<InteractTrigger>()._lastNetID));
        }
    }

    [ServerCallback]
    private IEnumerator Init_CoinRate(int _rate, NetworkIdentity _netID)
    {
        GameManager _gameMngr = GameManager._current;
        Vector3 _spawnLocation = new Vector3(transform.position.x, transform.position.y + 1.85f, transform.position.z);

        // The countdown lives in a field, so a second call during a run resets it, and both
        // coroutines then draw from the same count.
        _currentCoinRate = _rate;
        yield return new WaitForSeconds(0.4f);
        while (_currentCoinRate > 0)
        {
            _currentCoinRate--;
            // Integer Random.Range excludes its maximum, so median 5 with range 3 yields 2 to 7.
            int _medianRate = _currencyMedian + Random.Range(-_currencyRange, _currencyRange);
            ItemStruct _itemStruct = new ItemStruct();

            // A roll of zero or below spawns nothing and skips the 0.2s wait, but it still uses up
            // one count.
            if (_medianRate > 0)
            {
                if (_netID)
                {
                    _gameMngr.SpawnItemObject(_itemStruct, _netID, _spawnLocation, _medianRate, gameObject.scene);
                }
                else
                {
                    _gameMngr.SpawnItemObject(_itemStruct, null, _spawnLocation, _medianRate, gameObject.scene);
                }

                yield return new WaitForSeconds(0.2f);
            }
  
        }
    }

    [ServerCallback]
    public void Server_DropItem(NetworkIdentity _netIDTag)
    {
        if (!GameManager._current) { return; }
        Vector3 _spawnLocation = new Vector3(transform.position.x, transform.position.y + 1.85f, transform.position.z);

        ItemStruct _itemStruct = new ItemStruct();
        ItemStruct _currencyStruct = new ItemStruct();

        for (int i = 0; i < _itemDrops.Length; i++)
        {
            float _randDropperChance = Random.Range(0f, 1f);
            // The item drops when the roll is at most _dropChance. A chance of 1 always drops, and
            // 0 drops only on an exact 0 roll.
            if (_randDropperChance > _itemDrops[i]._dropChance) { continue; }

            _itemStruct._itemName = _itemDrops[i]._item._itemName;
            bool _equipmentItem = _itemDrops[i]._item._isEquipmentItem;

            if (_equipmentItem)
            {
                // The cast requires every item flagged as equipment to be a ScriptableEquipment.
                ScriptableEquipment _equipment = (ScriptableEquipment)_itemDrops[i]._item;

                _itemStruct._statStruct = _equipment._statArray;

                // Each modifier slot is rolled on its own, and the last slot that succeeds wins.
                // For example, if slots 0 and 1 both pass, the index is 1. If none pass, it stays
                // -1.
                _itemStruct._modifierIndex = -1;
                if (_equipment._equipModifierSlots != null)
                {
                    for (int a = 0; a < _equipment._equipModifierSlots.Length; a++)
                    {
                        float _modifierRand = Random.Range(0f, 1f);
                        if (_modifierRand <= _equipment._equipModifierSlots[a]._modifierChance)
                        {
                            _itemStruct._modifierIndex = a;
                        }
                        else { continue; }
                    }
                }
                
            }
            else
            {
                _itemStruct._maxQuantity = _itemDrops[i]._item._maxStackAmount;
                // The +1 makes _dropQuantity inclusive, so a value of 3 gives a quantity from 1 to
                // 3.
                _itemStruct._quantity = Random.Range(1, _itemDrops[i]._dropQuantity + 1);
            }

            if(_netIDTag)
            {
                GameManager._current.SpawnItemObject(_itemStruct, _netIDTag, _spawnLocation, 0, gameObject.scene);
            }
            else
            {
                GameManager._current.SpawnItemObject(_itemStruct, null, _spawnLocation, 0, gameObject.scene);
            }            
        }

        // This roll is made once per call, independent of the coin-rate coroutine.
        int _currencyRand = _currencyMedian + Random.Range(-_currencyRange, _currencyRange);
        if (_currencyRand > 0)
        {
            if (_netIDTag)
            {
                GameManager._current.SpawnItemObject(_currencyStruct, _netIDTag, _spawnLocation, _currencyRand, gameObject.scene);
            }
            else
            {
                GameManager._current.SpawnItemObject(_currencyStruct, null, _spawnLocation, _currencyRand, gameObject.scene);
            }           
        }
    }
    #endregion


    [Header("Interactable Parameters")]
    public ItemDrop[] _itemDrops = new ItemDrop[1];
    public int _currencyMedian = 0;
    public int _currencyRange = 3;
    [Range(1, 10)] public int _currencyRate = 1;
    /// <summary>
    /// Countdown shared by the running Init_CoinRate coroutines.
    /// </summary>
    int _currentCoinRate = 0;
}
