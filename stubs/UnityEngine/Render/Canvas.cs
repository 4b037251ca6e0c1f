// Stand-in for UnityEngine's RectTransform, Canvas, CanvasGroup and TextMesh (engine, not rebuilt): they keep the values set on them; nothing is laid out or drawn.
namespace UnityEngine
{
    // anchoredPosition is kept as the local x/y position (as for centred anchors).
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
    }
}
