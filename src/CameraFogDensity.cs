/*
 * Applies fogDensity only while this camera renders, then restores the global value.
 */
using UnityEngine;

public class CameraFogDensity : MonoBehaviour {
    public float fogDensity;

    void OnPreRender() {
    	previousFogDensity = RenderSettings.fogDensity;
    	RenderSettings.fogDensity = fogDensity;
    }

    float previousFogDensity;

    void OnPostRender() {
	RenderSettings.fogDensity = previousFogDensity;
    }
}
