/*
 * Keeps one persistent instance that turns a control profile saved as JSON into Unity KeyCodes,
 * and each frame turns keys and axes into float movement and look values that other code reads
 * from its public fields. Start loads inputProfile.json from a folder under Application.dataPath,
 * and first writes mouse defaults there if the file is missing. InputProfile_SetDefaults, and the
 * methods that call it, save the profile and then reload it, so the KeyCode fields are rebuilt
 * from the saved strings. Update branches on axisType: keyboard/mouse mode reads key states, and
 * the other modes read Unity axes.
 */
using System.IO;
using UnityEngine;

public class InputControlManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject.
    /// </summary>
    public static InputControlManager current;

    public InputKey[] _inputs;

    [Header("Input Control Management")]
    [SerializeField]
    string dataPath = string.Empty;
    /// <summary>
    /// LoadInputData swaps in a newly deserialized object each time, so any reference held to the
    /// old one stops tracking changes.
    /// </summary>
    public ControlInputProfile inputProfile = null;

    [Header("Standard Inputs")]
    public KeyCode forward;
    public KeyCode backward;
    public KeyCode left;
    public KeyCode right;
    public KeyCode jump;
    public KeyCode dash;
    public KeyCode lockDirection;
    [Header("Interaction / Combat")]
    public KeyCode interact;
    public KeyCode attack;
    [Header("Abilities / Actionbar")]
    public KeyCode actionBar_0;
    public KeyCode actionBar_1;
    public KeyCode actionBar_2;
    public KeyCode actionBar_3;
    public KeyCode actionBar_4;
    public KeyCode actionBar_5;
    /// <summary>
    /// In non-mouse modes, holding this key sets isGamePad_Actionbar each frame.
    /// </summary>
    public KeyCode gamepad_InitActionbar;
    [Header("Items")]
    public KeyCode healthPotion;
    public KeyCode manaPotion;
    [Header("UI")]
    public KeyCode statMenu;
    public KeyCode disconnect;
    public KeyCode enterChat;
    public KeyCode hideChatbox;
    public KeyCode scaleChatbox;

    [Header("Input Axis")]
    public float horiz_input = 0f;
    public float vert_input = 0f;
    public AnalogAxisType axisType = AnalogAxisType.Axis_Mouse;

    /// <summary>
    /// Copied from the profile on load; nothing here changes it afterwards.
    /// </summary>
    public bool isLockDirectionToggled = false;
    public bool isGamePad_Actionbar = false;

    [Space]
    public float altAxis_Sensitivity = 1f;
    
    public float altHoriz_input = 0f;
    public float altVert_input = 0f;

    [Space]
    public float dPadHoriz_input = 0f;
    public float dPadVert_input = 0f;

    [Space]
    public float analogTriggerL_input = 0f;
    public float analogTriggerR_input = 0f;

    private void Awake() {
        // The return in the else branch stops a duplicate before it can overwrite dataPath.
        if(current == null) {
            DontDestroyOnLoad(this);
            current = this;
        }
        else {
            Destroy(gameObject);
            return;
        }

        // Start and the save/load methods add the file name to this folder.
        dataPath = (Application.dataPath + "/profileCollections/inputControl/");
    }

	private void Start() {
		// This checks for the file itself, so a folder that exists without the file still goes
		// down the creation path.
		if(File.Exists(dataPath + "/inputProfile.json") == false) {
			Debug.Log("Directory 'profileCollections/inputControl' or its input profile not found. Creating them...");
            Directory.CreateDirectory(dataPath);

			InputProfile_NewProfile(); // If inputs are not set, assign default keys.
			SaveInputData();
			LoadInputData();
		} else { // If inputs are set, load inputs.
			LoadInputData();
		}
    
    }

    /// <summary>
    /// InputProfile_SetDefaults already saves and reloads before the next two lines run. Their
    /// values therefore land on the newly loaded object, and reach disk only with a later
    /// SaveInputData, as Start does.
    /// </summary>
    public void InputProfile_NewProfile() {
		inputProfile.axisType = AnalogAxisType.Axis_Mouse;
		InputProfile_SetDefaults(AnalogAxisType.Axis_Mouse);
		inputProfile.isLockDirectionToggled = false;
        inputProfile.altAxisSensitivity = 1f;
    }

    /// <summary>
    /// A branch sets only the fields it names, and the others keep their old strings. Switching
    /// from mouse to Xbox leaves forwardInput as "W" and actionBarInput_4/5 as "5"/"6". Axis_Misc
    /// matches no branch, so it only saves and reloads.
    /// </summary>
    public void InputProfile_SetDefaults(AnalogAxisType axisType) {
        if(axisType == AnalogAxisType.Axis_Mouse) {
            inputProfile.axisType = AnalogAxisType.Axis_Mouse;
            inputProfile.altAxisSensitivity = 1f;

            // Interpolating an enum gives its name, so "Space" is stored, and ToKeyCode in
            // LoadInputData parses it back.
            inputProfile.jumpInput = $"{KeyCode.Space}";
            inputProfile.forwardInput = $"{KeyCode.W}";
            inputProfile.backwardInput = $"{KeyCode.S}";
            inputProfile.leftInput = $"{KeyCode.A}";
            inputProfile.rightInput = $"{KeyCode.D}";
            inputProfile.dashInput = $"{KeyCode.E}";
            inputProfile.lockDirection = $"{KeyCode.LeftShift}";
            inputProfile.interactInput = $"{KeyCode.F}";
            inputProfile.attackInput = $"{KeyCode.Mouse0}";

            inputProfile.actionBarInput_0 = $"{KeyCode.Alpha1}";
            inputProfile.actionBarInput_1 = $"{KeyCode.Alpha2}";
            inputProfile.actionBarInput_2 = $"{KeyCode.Alpha3}";
            inputProfile.actionBarInput_3 = $"{KeyCode.Alpha4}";
            inputProfile.actionBarInput_4 = $"{KeyCode.Alpha5}";
            inputProfile.actionBarInput_5 = $"{KeyCode.Alpha6}";

            inputProfile.healthPotionInput = $"{KeyCode.Z}";
            inputProfile.manaPotionInput = $"{KeyCode.X}";
            inputProfile.statMenuInput = $"{KeyCode.Tab}";
            inputProfile.disconnectInput = $"{KeyCode.F2}";

            inputProfile.enterChatInput = $"{KeyCode.Return}";
            inputProfile.hideChatInput = $"{KeyCode.N}";
            inputProfile.scaleChatInput = $"{KeyCode.B}";
        }
        // ------------------------------------------ v Xbox Controller v
        if(axisType == AnalogAxisType.Axis_Xbox) {
            inputProfile.axisType = AnalogAxisType.Axis_Xbox;
            inputProfile.altAxisSensitivity = 1f;

            // In this layout Joystick1Button2 is bound to both dash and action bar slot 0. The
            // bindings allow such overlaps.
            inputProfile.jumpInput = $"{KeyCode.Joystick1Button0}";
            inputProfile.dashInput = $"{KeyCode.Joystick1Button2}";
            inputProfile.lockDirection = $"{KeyCode.Joystick1Button1}";
            inputProfile.interactInput = $"{KeyCode.Joystick1Button3}";
            inputProfile.attackInput = $"{KeyCode.Joystick1Button5}";
            inputProfile.gamepad_actionBarInitializeInput = $"{KeyCode.Joystick1Button4}";

            inputProfile.actionBarInput_0 = $"{KeyCode.Joystick1Button2}";
            inputProfile.actionBarInput_1 = $"{KeyCode.Joystick1Button3}";
            inputProfile.actionBarInput_2 = $"{KeyCode.Joystick1Button0}";
            inputProfile.actionBarInput_3 = $"{KeyCode.Joystick1Button1}";

            inputProfile.healthPotionInput = $"{1}";
            inputProfile.manaPotionInput = $"{-1}";
            inputProfile.statMenuInput = $"{KeyCode.Joystick1Button6}";
            // Disconnect and chat keep their keyboard keys in both gamepad layouts.
            inputProfile.disconnectInput = $"{KeyCode.F2}";

            inputProfile.enterChatInput = $"{KeyCode.Return}";
            inputProfile.hideChatInput = $"{KeyCode.N}";
            inputProfile.scaleChatInput = $"{KeyCode.B}";
        }
        // ------------------------------------------ v PlayStation Controller v -----------
        if(axisType == AnalogAxisType.Axis_Playstation) {
            inputProfile.axisType = AnalogAxisType.Axis_Playstation;
            inputProfile.altAxisSensitivity = 1f;

            inputProfile.jumpInput = $"{KeyCode.Joystick1Button1}";
            inputProfile.dashInput = $"{KeyCode.Joystick1Button2}";
            inputProfile.lockDirection = $"{KeyCode.Joystick1Button5}";
            inputProfile.interactInput = $"{KeyCode.Joystick1Button3}";
            inputProfile.attackInput = $"{KeyCode.Joystick1Button2}";
            inputProfile.gamepad_actionBarInitializeInput = $"{KeyCode.Joystick1Button4}";
            
            inputProfile.actionBarInput_0 = $"{KeyCode.Joystick1Button0}";
            inputProfile.actionBarInput_1 = $"{KeyCode.Joystick1Button3}";
            inputProfile.actionBarInput_2 = $"{KeyCode.Joystick1Button1}";
            inputProfile.actionBarInput_3 = $"{KeyCode.Joystick1Button2}";

            inputProfile.healthPotionInput = $"{1}";
            inputProfile.manaPotionInput = $"{-1}";
            inputProfile.statMenuInput = $"{KeyCode.Joystick1Button8}";
            inputProfile.disconnectInput = $"{KeyCode.F2}";

            inputProfile.enterChatInput = $"{KeyCode.Return}";
            inputProfile.hideChatInput = $"{KeyCode.N}";
            inputProfile.scaleChatInput = $"{KeyCode.B}";
        }

        // Reloading makes the KeyCode fields match the strings just written.
        SaveInputData();
        LoadInputData();
    }

	/// <summary>
	/// Writes pretty-printed JSON and replaces any existing file.
	/// </summary>
	public void SaveInputData() {
		if(Directory.Exists(dataPath) == false) {
            Directory.CreateDirectory(dataPath);
        }
		
		string profile = JsonUtility.ToJson(inputProfile, true);
        File.WriteAllText(dataPath + "/inputProfile.json", profile);
	}

	/// <summary>
	/// With no folder, nothing changes. If the folder exists but the file does not,
	/// File.ReadAllText throws and no field is updated.
	/// </summary>
	public void LoadInputData() {
        if (Directory.Exists(dataPath) == false) {
            // Data path doesn't exist.
        } else {
            string profile = File.ReadAllText(dataPath + "/inputProfile.json");
            inputProfile = JsonUtility.FromJson<ControlInputProfile>(profile);

            // Besides the KeyCodes, only these three values are copied from the profile.
            axisType = inputProfile.axisType;
            altAxis_Sensitivity = inputProfile.altAxisSensitivity;
            isLockDirectionToggled = inputProfile.isLockDirectionToggled;
            // A null, empty or unknown name gives KeyCode.None. For example, "Mouse0" gives
            // KeyCode.Mouse0 and "Jump" gives None.
            KeyCode ToKeyCode(string s) => System.Enum.TryParse(s, out KeyCode k) ? k : KeyCode.None;
            forward = ToKeyCode(inputProfile.forwardInput); backward = ToKeyCode(inputProfile.backwardInput); left = ToKeyCode(inputProfile.leftInput); right = ToKeyCode(inputProfile.rightInput);
            jump = ToKeyCode(inputProfile.jumpInput); dash = ToKeyCode(inputProfile.dashInput); lockDirection = ToKeyCode(inputProfile.lockDirection); interact = ToKeyCode(inputProfile.interactInput); attack = ToKeyCode(inputProfile.attackInput);
            actionBar_0 = ToKeyCode(inputProfile.actionBarInput_0); actionBar_1 = ToKeyCode(inputProfile.actionBarInput_1); actionBar_2 = ToKeyCode(inputProfile.actionBarInput_2);
            actionBar_3 = ToKeyCode(inputProfile.actionBarInput_3); actionBar_4 = ToKeyCode(inputProfile.actionBarInput_4); actionBar_5 = ToKeyCode(inputProfile.actionBarInput_5);
            gamepad_InitActionbar = ToKeyCode(inputProfile.gamepad_actionBarInitializeInput); healthPotion = ToKeyCode(inputProfile.healthPotionInput); manaPotion = ToKeyCode(inputProfile.manaPotionInput);
            statMenu = ToKeyCode(inputProfile.statMenuInput); disconnect = ToKeyCode(inputProfile.disconnectInput); enterChat = ToKeyCode(inputProfile.enterChatInput); hideChatbox = ToKeyCode(inputProfile.hideChatInput); scaleChatbox = ToKeyCode(inputProfile.scaleChatInput);
        }
    }

    /// <summary>
    /// The int is cast without a range check, and every binding is reset to that device's defaults,
    /// so custom bindings are lost.
    /// </summary>
    public void ChangeAxisType(int type) {
        axisType = (AnalogAxisType)type;
        InputProfile_SetDefaults((AnalogAxisType)type);
    }

	private void Update() {
        if (axisType == AnalogAxisType.Axis_Mouse) {
            // Later checks win when both keys are held: W+S gives -1, and A+D gives 1. Releasing W
            // while S is held sets 0 for that frame, because GetKeyUp runs after GetKey; the next
            // frame sets -1 again.
            if (Input.GetKey(forward)) {
                vert_input = 1f;
            } if (Input.GetKey(backward)) {
                vert_input = -1f;
            } if (Input.GetKey(left)) {
                horiz_input = -1f;
            } if (Input.GetKey(right)) {
                horiz_input = 1f;
            }

            if (Input.GetKeyUp(forward)) {
                vert_input = 0f;
            } if (Input.GetKeyUp(backward)) {
                vert_input = 0f;
            } if (Input.GetKeyUp(left)) {
                horiz_input = 0f;
            } if (Input.GetKeyUp(right)) {
                horiz_input = 0f;
            }

            // Keyboard/mouse mode never uses the gamepad action bar state.
            isGamePad_Actionbar = false;
        }

        if (axisType != AnalogAxisType.Axis_Mouse) {
            // GetAxisRaw skips Unity's smoothing, so stick values are passed through as they are.
            horiz_input = Input.GetAxisRaw("Horizontal");
            vert_input = Input.GetAxisRaw("Vertical");
            isGamePad_Actionbar = Input.GetKey(gamepad_InitActionbar);
        }

        // The mouse uses raw per-frame deltas, while the sticks use smoothed GetAxis. Axis_Misc
        // sets only the look axes.
        switch (axisType) {
            case AnalogAxisType.Axis_Mouse:
                // For example, a Mouse X delta of 0.5 with a sensitivity of 2 gives altHoriz_input
                // 1.
                altHoriz_input = Input.GetAxisRaw("Mouse X") * altAxis_Sensitivity;
                altVert_input = Input.GetAxisRaw("Mouse Y") * altAxis_Sensitivity;

                break;
            case AnalogAxisType.Axis_Xbox:
                altHoriz_input = Input.GetAxis("Xbox_AxisX") * altAxis_Sensitivity;
                altVert_input = Input.GetAxis("Xbox_AxisY") * altAxis_Sensitivity;

                dPadHoriz_input = Input.GetAxisRaw("Xbox_DpadX");
                dPadVert_input = Input.GetAxisRaw("Xbox_DpadY");

                analogTriggerL_input = Input.GetAxisRaw("Xbox_LTrigger");
                analogTriggerR_input = Input.GetAxisRaw("Xbox_RTrigger");

                break;
            case AnalogAxisType.Axis_Playstation:
                altHoriz_input = Input.GetAxis("Playstation_AxisX") * altAxis_Sensitivity;
                altVert_input = Input.GetAxis("Playstation_AxisY") * altAxis_Sensitivity;

                dPadHoriz_input = Input.GetAxisRaw("Playstation_DpadX");
                dPadVert_input = Input.GetAxisRaw("Playstation_DpadY");

                analogTriggerL_input = Input.GetAxisRaw("Playstation_LTrigger");
                analogTriggerR_input = Input.GetAxisRaw("Playstation_RTrigger");

                break;
            case AnalogAxisType.Axis_Misc:
                altHoriz_input = Input.GetAxis("Misc_AxisX") * altAxis_Sensitivity;
                altVert_input = Input.GetAxis("Misc_AxisY") * altAxis_Sensitivity;

                break;
        }
	}
}
