/*
 * Draws one active condition each frame: it sets the icon and, for conditions that are not
 * permanent, shows the remaining duration rounded to a whole number, a fill of remaining over
 * total duration, and a flashing icon once 20% or less remains.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConditionListDataEntry : MonoBehaviour
{
    [Header("Condition Cell ListData")]
    public ConditionData _conditionData;
    [SerializeField] private Image _conditionIcon = null;
    [SerializeField] private Image _conditionDurationFill = null;
    [SerializeField] private Text _conditionDurationCounter = null;
    [SerializeField] private CanvasGroup _canvasGroup = null;

    void Update() => Handle_ConditionData();
    private void Handle_ConditionData()
    {
        // Nothing is drawn until a scriptable condition is assigned.
        if (!_conditionData._scriptableCondition) { return; }
        _conditionIcon.enabled = _conditionData._scriptableCondition._conditionIcon;
        if (_conditionData._scriptableCondition._conditionIcon) { _conditionIcon.sprite = _conditionData._scriptableCondition._conditionIcon; }
        if (_conditionData._scriptableCondition._isPermanent) { if (_conditionDurationCounter) { _conditionDurationCounter.enabled = false; }  }
        else
        {
            if (_conditionDurationCounter) { _conditionDurationCounter.enabled = true; }

            // Mathf.RoundToInt rounds halves to even, so 2.5 remaining shows 2 and 3.5 shows 4.
            int _counterValue = Mathf.RoundToInt(_conditionData._currentDuration);
            if (_conditionDurationCounter) { _conditionDurationCounter.text = string.Format("{0}", _counterValue); }
            if (_conditionDurationFill) { _conditionDurationFill.fillAmount = _conditionData._currentDuration / _conditionData._scriptableCondition._duration; }

            // With a 10 second duration flashing starts at 2 seconds left; InvokeRepeating toggles
            // alpha every 0.035 seconds, and the IsInvoking check keeps per-frame calls from
            // stacking repeats.
            if (_conditionData._currentDuration <= (_conditionData._scriptableCondition._duration * 0.2F))
            {
                if (!IsInvoking("FlashIcon")) { InvokeRepeating("FlashIcon", 0F, 0.035F); }
            }
            else
            {
                CancelInvoke("FlashIcon");
                // Restores full opacity in case a flash left the icon hidden.
                _canvasGroup.alpha = 1F;
            }
        }
    }

    private void FlashIcon()
    {
        if (_canvasGroup.alpha == 0F)
        {
            _canvasGroup.alpha = 1F;
            return;
        }

        _canvasGroup.alpha = 0F;
    }
}
