using System;
using UnityEngine;

[Serializable]
// A piece of gear can either have a modifier or have a set base number in these stats.
// This struct is used for both cases
public struct StatStruct
{
    public int _maxHealth;

    public int _maxMana;
    public int _maxStamina;

    public int _experience;

    // Attack stat determines the Player's physical damage character
    [Space]
    public int _attack;

    // Magic Power stat determines the Player's magic damage character
    public int _magicPower;

    // Physical Critical Rate is a value in between 0-1 that determines the frequency in which 
    // the player lands a physical critical hit on an opponent
    [Space]
    [Range(0, 1)]
    public float _criticalRate;

    // Magic Critical Rate is a value in between 0-1 that determines the frequency in which
    // the player lands a magic critical hit on an opponent
    [Range(0, 1)]
    public float _magicCriticalRate;

    // Physical Defense stat determines how much physical damage a player can mitigate
    [Space]
    public int _defense;

    // Magic Defense stat determines how much magic damage a player can resist
    public int _magicDefense;

    // Evasion is a value in between 0-1 that determines how frequently the player evades enemy attacks
    [Range(0, 1)]
    public float _evasion;
}
