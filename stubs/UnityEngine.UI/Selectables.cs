// Stand-in for UnityEngine.UI's Selectable family (Selectable, Button, Toggle, Slider, InputField, Dropdown) (engine UI, not rebuilt): values are kept, setting value/isOn raises onValueChanged as Unity does, a click invokes onClick.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        public bool interactable { get; set; } = true;
        /// <summary>
        /// Only the interactable flag counts here; Unity also returns false when an enclosing
        /// CanvasGroup blocks interaction.
        /// </summary>
        public virtual bool IsInteractable() => interactable;
        public virtual void Select() { if (EventSystem.current) EventSystem.current.SetSelectedGameObject(gameObject); }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // A null eventData counts as a left click here, where Unity's Button throws on it.
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public bool isOn { get => m_IsOn; set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
        /// <summary>
        /// Any mouse button flips the toggle and no ToggleGroup is consulted; Unity's Toggle reacts
        /// to the left button only.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        RectTransform _handleRect;
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        // A scene sets the handle; a slider built without one gets a blank handle (child with an Image) on first use.
        public RectTransform handleRect
        {
            get
            {
                if (!_handleRect)
                {
                    var go = new GameObject("Handle");
                    _handleRect = go.AddComponent<RectTransform>();
                    go.AddComponent<Image>();
                    go.transform.SetParent(transform, false);
                }
                return _handleRect;
            }
            set => _handleRect = value;
        }
        public float minValue { get => m_MinValue; set { m_MinValue = value; this.value = m_Value; } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; this.value = m_Value; } }
        public float value
        {
            get => m_Value;
            set { float v = Mathf.Clamp(value, m_MinValue, m_MaxValue); if (m_Value == v) return; m_Value = v; onValueChanged.Invoke(v); }
        }
    }

    // Focus as in Unity: ActivateInputField/Select focus it from the next LateUpdate; Return while focused ends the edit.
    // DeactivateInputField (or Return) invokes onEndEdit with the text; setting text invokes onValueChanged; while focused, typed characters (Input.inputString) are added.
    public class InputField : Selectable, IPointerClickHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] SubmitEvent m_OnValueChanged = new SubmitEvent();
        [SerializeField] string m_Text = "";
        bool _focused, _pendingFocus;
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public SubmitEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public bool isFocused => _focused;
        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? "";
                if (v == m_Text) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }
        public void ActivateInputField() { if (IsActive() && IsInteractable()) _pendingFocus = true; }
        public override void Select() { base.Select(); ActivateInputField(); }
        public void DeactivateInputField()
        {
            _pendingFocus = false;
            if (!_focused) return;
            _focused = false;
            onEndEdit.Invoke(m_Text);
        }
        /// <summary>
        /// Any mouse button activates the field here; Unity's InputField reacts to the left button
        /// only.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();
        public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();

        protected virtual void Update()
        {
            // The typed string is appended as it is, so backspace and newline characters become
            // part of the text; Unity's InputField deletes a character on backspace and ends a
            // single-line edit on Return instead.
            if (_focused && Input.inputString.Length > 0) text = m_Text + Input.inputString;
            if (_focused && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
                DeactivateInputField();
        }
        protected virtual void LateUpdate() { if (_pendingFocus) { _pendingFocus = false; _focused = true; } }
        protected virtual void OnDisable() { _pendingFocus = false; _focused = false; }
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public List<OptionData> options { get => m_Options; set => m_Options = value; }
        // Clamped to the options as in Unity; with no options at all the value set is kept.
        public int value
        {
            get => m_Value;
            set { int v = m_Options.Count == 0 ? value : Mathf.Clamp(value, 0, m_Options.Count - 1); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); }
        }
        /// <summary>
        /// Empty here: Unity updates the caption text and image to the selected option.
        /// </summary>
        public void RefreshShownValue() { }
        public void AddOptions(List<string> options) { foreach (string s in options) m_Options.Add(new OptionData(s)); }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; }
    }
}
