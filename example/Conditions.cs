// The start: what the main scene's UI holds for conditions and the target (built in code): the active grids the condition entries go into. No game rule lives here.
using UnityEngine;

public static partial class Host
{
    /// <summary>Called from BuildInGameUI: the player's condition grid and the target panel's one, live objects under the in-game UI.</summary>
    static void ConditionUIParts(GameObject inGameUI)
    {
        Set(inGameUI.GetComponent<InGameUI>(), "_conditionIconContent", Go("ConditionGrid", inGameUI.transform, true).transform);
        var target = inGameUI.GetComponentInChildren<TargetInfoDisplayManager>(true);
        Set(target, "_conditionIconContent", Go("ConditionGrid", target.transform, true).transform);
    }
}
