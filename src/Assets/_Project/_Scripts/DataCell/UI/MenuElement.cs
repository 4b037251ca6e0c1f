/*
 * Eases a UI element between two states chosen by isEnabled. rectValue[0] is the enabled target
 * and rectValue[1] the disabled one, used either as anchored position or as x/y scale; Fade
 * instead drives a CanvasGroup between alpha 1 and 0. Start snaps straight to the current state,
 * then LateUpdate eases toward it, so other scripts only flip isEnabled.
 */
using UnityEngine;

public class MenuElement : MonoBehaviour {
    public bool isEnabled;
    public void EnableElement(bool isTrue) {
        isEnabled = isTrue;
    }

    private enum LerpType {
        Positional,
        Scale,
        Fade
    }
    RectTransform menuRect = null;
    /// <summary>
    /// Needs at least two entries: index 0 for enabled, index 1 for disabled.
    /// </summary>
    [SerializeField] private Vector2[] rectValue = new Vector2[2];
    /// <summary>
    /// Multiplied by deltaTime to give the fraction of the gap closed each frame; 10 at 60 fps
    /// closes about 17%. At 0 the element never moves after Start.
    /// </summary>
    [SerializeField] private float lerpSpeed = 0;
    [SerializeField] private CanvasGroup _canvasGroup = null;
    [SerializeField] private LerpType lerpType = LerpType.Positional;

    /// <summary>
    /// menuRect is fetched here and used by LateUpdate for the Positional and Scale modes.
    /// </summary>
    void Start() {
        menuRect = GetComponent<RectTransform>();
        switch (lerpType) {
            case LerpType.Positional:
                if (isEnabled) {
                    menuRect.anchoredPosition = rectValue[0];
                } else {
                    menuRect.anchoredPosition = rectValue[1];
                }
                break;
            case LerpType.Scale:
                if (isEnabled) {
                    menuRect.localScale = new Vector3(rectValue[0].x, rectValue[0].y, 1f);
                } else {
                    menuRect.localScale = new Vector3(rectValue[1].x, rectValue[1].y, 1f);
                }
                break;
            case LerpType.Fade:
                if (isEnabled) {
                    _canvasGroup.alpha = 1;
                } else {
                    _canvasGroup.alpha = 0;
                }
                break;
        }
    }
    /// <summary>
    /// Running after all Update calls means a flag flipped this frame takes effect in the same
    /// frame.
    /// </summary>
    void LateUpdate() {
        switch (lerpType) {
            case LerpType.Positional:
                if (isEnabled) {
                    menuRect.anchoredPosition = Vector2.Lerp(menuRect.anchoredPosition, rectValue[0], lerpSpeed * Time.deltaTime);
                } else {
                    menuRect.anchoredPosition = Vector2.Lerp(menuRect.anchoredPosition, rectValue[1], lerpSpeed * Time.deltaTime);
                }
                break;
            case LerpType.Scale:
                if (isEnabled) {
                    menuRect.localScale = Vector3.Lerp(menuRect.localScale, new Vector3(rectValue[0].x, rectValue[0].y, 1f), lerpSpeed * Time.deltaTime);
                } else {
                    menuRect.localScale = Vector3.Lerp(menuRect.localScale, new Vector3(rectValue[1].x, rectValue[1].y, 1f), lerpSpeed * Time.deltaTime);
                }
                break;
            case LerpType.Fade:
                if (isEnabled) {
                    _canvasGroup.alpha = Mathf.Lerp(_canvasGroup.alpha, 1, lerpSpeed * Time.deltaTime);
                } else {
                    _canvasGroup.alpha = Mathf.Lerp(_canvasGroup.alpha, 0, lerpSpeed * Time.deltaTime);
                }
                break;
        }
    }
}
