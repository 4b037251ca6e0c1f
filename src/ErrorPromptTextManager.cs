/*
 * Shows one error message at a time: the text appears at full opacity, stays for
 * _errorPromptStayTime, then fades and is cleared. A sound with a random pitch plays only when the
 * new text differs from the text shown. The prompt is forced hidden whenever the network manager
 * is inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ErrorPromptTextManager : MonoBehaviour
{
    [Header("Error Prompt UI Params")]
    [SerializeField] CanvasGroup errorPromptGroup = null;
    [SerializeField] Text errorPromptText = null;
    [SerializeField] float errorPromptFadeTime = 0.85f;
    [SerializeField] float _errorPromptStayTime = 1f;
    [SerializeField] AudioSource _errorSoundASrc = null;

    private bool isFadingPrompt = false;

    public static ErrorPromptTextManager current;

    void Start()
    {
        errorPromptText.text = string.Empty;
        errorPromptGroup.alpha = 0;
        current = this;
    }

    public void Init_ErrorPrompt(string text)
    {
        if (errorPromptText.text != text)
        {
            _errorSoundASrc.pitch = Random.Range(0.97231f, 1.109384f);
            _errorSoundASrc.Play();
        }

        errorPromptText.text = text;
        errorPromptGroup.alpha = 1;
        isFadingPrompt = false;

        // Stopping the previous timer means a repeated error starts the hold again rather than
        // fading early.
        StopAllCoroutines();
        StartCoroutine(TextDisplayTime());
    }

    private void Update()
    {
        if (isFadingPrompt)
        {
            // Each frame moves alpha a fraction fadeTime times deltaTime toward zero, so with 0.85
            // and 0.02 it drops about 1.7% of what remains and the fade slows as it goes.
            errorPromptGroup.alpha =
           Mathf.Lerp(errorPromptGroup.alpha,
           0, errorPromptFadeTime * Time.deltaTime);
        }
        if (!AtlyssNetworkManager._current.isNetworkActive)
        {
            errorPromptGroup.alpha = 0;
        }

        // Clearing the text once it is nearly invisible lets the same message play its sound again
        // next time.
        if (errorPromptGroup.alpha <= 0.05f)
        {
            errorPromptText.text = string.Empty;
        }
    }

    IEnumerator TextDisplayTime()
    {
        yield return new
            WaitForSeconds(_errorPromptStayTime);

        isFadingPrompt = true;
    }
}
