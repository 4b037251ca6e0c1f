// Stand-in for UnityEngine.UI's Graphic family (Graphic, MaskableGraphic, Image, Text) (engine UI, not rebuilt): they keep the values set on them; nothing is drawn.
using UnityEngine.EventSystems;
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform ?? gameObject.AddComponent<RectTransform>();
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        float _fill = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => _fill; set => _fill = Mathf.Clamp01(value); }
    }

    public class Text : MaskableGraphic
    {
        string _text = "";
        public virtual string text { get => _text; set => _text = value ?? ""; }
        public int fontSize { get; set; } = 14;
    }
}
