/*
 * Scrolls the _MainTex offset of the first Renderer on this object or its children by xSpeed and
 * ySpeed per second, and resets an axis to 0 when it matches its threshold.
 */
using UnityEngine;

public class MoveTexOffset : MonoBehaviour
{

    private Renderer tRend;
    public float xSpeed;
    public float ySpeed;

    public float _xThreshold = 1.0f;
    public float _yThreshold = 1.0f;
    
    private void Awake()
    {
        tRend = GetComponentInChildren<Renderer>();

    }
    private void Update()
    {
        tRend.material.SetTextureOffset("_MainTex", tRend.material.GetTextureOffset("_MainTex") + new Vector2(xSpeed, ySpeed) * Time.deltaTime);

        // The reset happens only on a frame where the offset equals _xThreshold exactly.
        if (tRend.material.GetTextureOffset("_MainTex").x == _xThreshold) {
            tRend.material.SetTextureOffset("_MainTex", new Vector2(0, tRend.material.GetTextureOffset("_MainTex").y));
        }

        if (tRend.material.GetTextureOffset("_MainTex").y == _yThreshold) {
            tRend.material.SetTextureOffset("_MainTex", new Vector2(tRend.material.GetTextureOffset("_MainTex").x, 0));
        }
    }
}
