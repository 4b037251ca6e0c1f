/*
 * Serializable skill record linking a library index and rank to a loadout position.
 */
using System;
using UnityEngine;

[Serializable]
public struct SkillStruct
{
    public int _skillLibraryIndex;

    public int _rank;

    public int _loadoutIndex;

    public bool _isAppliedToLoadout;
}
