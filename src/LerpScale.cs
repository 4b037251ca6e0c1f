/*
 * Eases localScale toward setScale each frame, and the _TintColor toward setColor when
 * lerpMaterial is set. Each enable first snaps both back to their origin values, so the effect
 * replays.
 */
using UnityEngine;

public class LerpScale : MonoBehaviour {
    [SerializeField] float lerpSpeed = 12.5f;

    public Vector3 setScale = Vector3.one;

    [SerializeField] Vector3 originScale = Vector3.one;
    
    [SerializeField]
    Color originColor;

    [SerializeField] bool lerpMaterial = false;
    private Material mat;
    [SerializeField] float materialLerpSpeed = 12.5f;
    [SerializeField] Color setColor = Color.clear;

    private void OnEnable() {
        transform.localScale = originScale;

        if (lerpMaterial == true) {
            // Accessing .material gives this renderer its own copy, so the tint changes do not
            // affect other objects using the material.
            mat = GetComponent<MeshRenderer>().material;
            mat.SetColor ("_TintColor", originColor);
        }
    }

	private void Update () {
        // At 12.5 and 60 fps, each frame closes about 21% of the remaining gap.
        transform.localScale = Vector3.Lerp(transform.localScale, setScale, lerpSpeed * Time.deltaTime);
		
        if (lerpMaterial == true) {            
            mat.SetColor ("_TintColor", Color.Lerp(mat.GetColor("_TintColor"), setColor, materialLerpSpeed * Time.deltaTime));
        }

	}
}
