using UnityEngine;

public class CameraFogDensity : MonoBehaviour {
    public float fogDensity;

    void OnPreRender() {
    	previousFogDensity = fogDensity;
    }

    float previousFogDensity;

    void OnPostRender() {
	RenderSettings.fogDensity = previousFogDensity;
    }
}
