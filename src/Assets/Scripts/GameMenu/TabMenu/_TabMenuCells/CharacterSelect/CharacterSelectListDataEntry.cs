/*
 * Shows one character save slot in the selection list: clicking passes its _dataID to
 * ProfileDataManager.Set_FileIndex, and Update redraws each frame, lighting the selection image
 * when this file is the profile's current character file and writing either empty-slot
 * placeholders or nickname, level, race tag and class.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class CharacterSelectListDataEntry : ListDataEntry
{
    [Header("Character Select Data Entry")]
    public CharacterFile _characterFileData;
    public Button _characterFileSelectButton = null;
    [SerializeField] private Text _characterNicknameText;
    [SerializeField] private Image _selectedImage = null;
    [SerializeField] private Text _characterInfoText;

    public void Select_CharacterData() => ProfileDataManager._current.Set_FileIndex(_dataID);
    private void Update()
    {
        _selectedImage.enabled = _characterFileData == ProfileDataManager._current._characterFile;
        if (_characterFileData._isEmptySlot)
        {
            _characterNicknameText.text = "Empty Slot";
            _characterInfoText.text = "-";
        }
        else
        {
            {
                // A null nickname shows as blank; an empty class ID falls back to the stat logic's
                // empty class name, so a level 3 classless file reads Lv. 3, its race tag, then
                // that name.
                _characterNicknameText.text = _characterFileData._nickName ?? "";
                if (_characterFileData._statsProfile._classID == string.Empty) _characterInfoText.text = string.Format("Lv. {0} {1} {2}", _characterFileData._statsProfile._currentLevel, _characterFileData._appearanceProfile._setRaceTag, GameManager._current._statLogics._emptyClassName);
                else _characterInfoText.text = string.Format("Lv. {0} {1} {2}", _characterFileData._statsProfile._currentLevel, _characterFileData._appearanceProfile._setRaceTag, _characterFileData._statsProfile._classID);
            }
        }
    }
}
