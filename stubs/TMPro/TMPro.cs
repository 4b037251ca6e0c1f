// Stand-in for TextMesh Pro (TMPro; asset package, not rebuilt): the text components keep their text, colour and gradient preset; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;
namespace TMPro
{
    public class TMP_ColorGradient : ScriptableObject
    {
        public Color topLeft = Color.white, topRight = Color.white, bottomLeft = Color.white, bottomRight = Color.white;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        string _text = "";
        public virtual string text { get => _text; set => _text = value ?? ""; }
        public TMP_ColorGradient colorGradientPreset { get; set; }
        public float alpha { get => color.a; set { Color c = color; c.a = value; color = c; } }
    }

    public class TextMeshProUGUI : TMP_Text { }

    // The world-space variant (Unity puts a MeshRenderer beside it).
    public class TextMeshPro : TMP_Text { }
}
