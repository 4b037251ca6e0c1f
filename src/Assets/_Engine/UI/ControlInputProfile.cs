/*
 * Serializable set of control settings: the analog axis type, a sensitivity for the alternate
 * axis, whether lock direction starts toggled, and one string binding each for movement, combat,
 * the six action bar slots, potions, the stat menu, disconnecting and chat.
 */
using System;

[Serializable]
public class ControlInputProfile
{
    public AnalogAxisType axisType = AnalogAxisType.Axis_Mouse;
    public float altAxisSensitivity = 1f;
    public bool isLockDirectionToggled = false;

    public string forwardInput;
    public string backwardInput;
    public string leftInput;
    public string rightInput;
    public string jumpInput;
    public string dashInput;
    public string lockDirection;
    public string interactInput;
    public string attackInput;

    public string actionBarInput_0;
    public string actionBarInput_1;
    public string actionBarInput_2;
    public string actionBarInput_3;
    public string actionBarInput_4;
    public string actionBarInput_5;
    public string gamepad_actionBarInitializeInput;

    public string healthPotionInput;
    public string manaPotionInput;
    public string statMenuInput;
    public string disconnectInput;
    public string enterChatInput;
    public string hideChatInput;
    public string scaleChatInput;
}
