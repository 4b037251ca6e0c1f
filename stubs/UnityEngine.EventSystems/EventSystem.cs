// Stand-in for UnityEngine.EventSystems (engine UI, not rebuilt): EventSystem.current and its selection, PointerEventData and the handler interfaces, so a test can call a script's pointer handlers itself. No raycasting.
using System.Collections.Generic;
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        public static EventSystem current { get => _current ? _current : null; set => _current = value; }
        public GameObject currentSelectedGameObject { get; private set; }
        public bool alreadySelecting { get; private set; }
        // Set by the host or a test: what IsPointerOverGameObject answers (no raycasts are made).
        public bool pointerOverGameObject { get; set; }

        void OnEnable() { if (!current) current = this; }
        /// <summary>
        /// Disabling the current event system leaves current null even when another one is still
        /// enabled; Unity then makes the next enabled event system current.
        /// </summary>
        void OnDisable() { if (_current == this) _current = null; }

        public bool IsPointerOverGameObject() => pointerOverGameObject;
        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, null);
        public void SetSelectedGameObject(GameObject selected, BaseEventData data)
        {
            if (alreadySelecting || selected == currentSelectedGameObject) return;
            alreadySelecting = true;
            GameObject old = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            // Handlers are found with GetComponents, so disabled components and inactive objects
            // are called too, which Unity's ExecuteEvents skips; a nested call while selecting
            // returns silently here, where Unity logs an error.
            if (old) foreach (var h in old.GetComponents<IDeselectHandler>()) h.OnDeselect(data ?? new BaseEventData(this));
            if (selected) foreach (var h in selected.GetComponents<ISelectHandler>()) h.OnSelect(data ?? new BaseEventData(this));
            alreadySelecting = false;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
        public EventSystem eventSystem { get; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public bool isValid => gameObject != null;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public int clickCount { get; set; }
        public bool dragging { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject pointerClick { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
}
