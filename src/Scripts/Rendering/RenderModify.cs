/*
 * Eases shader values and scale on a model's renderers, each inside a short timed window. Update
 * checks two flags. While _RefreshShader is set, every material's tint eases toward _defaultColor
 * and its shine toward 0. While _RefreshScale is set, the model's scale eases toward
 * _setVisualScale. Each window closes through an Invoke scheduled on its first frame. Tint_Shader,
 * Shine_Shader and Apply_ColorAdjustShaderParams write values at once across the same three
 * renderer collections.
 */
using System.Collections.Generic;
using UnityEngine;

public class RenderModify : MonoBehaviour
{
    #region SHADER IDS

    /// <summary>
    /// IDs are looked up once and reused for every material write.
    /// </summary>
    private static readonly int _HUE = Shader.PropertyToID("_Hue");
    private static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    private static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    private static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    private static readonly int _TINT = Shader.PropertyToID("_ColorTint");
    private static readonly int _SHINE = Shader.PropertyToID("_ShineValue");
    #endregion

    /// <summary>
    /// The refresh, tint and shine methods return early when this is missing, and its transform is
    /// what the scale refresh changes.
    /// </summary>
    public GameObject _objModel = null;

    [Header("Render Meshes")]
    public SkinnedMeshRenderer[] _skinnedObjRenders = new SkinnedMeshRenderer[0];
    public MeshRenderer[] _objRenders = new MeshRenderer[0];
    /// <summary>
    /// FindRenders never fills this; the early-out checks read its Count alongside the two arrays.
    /// </summary>
    public List<MeshRenderer> _dynamicObjRenders;

    public bool _findRendersOnStart = false;

    [Header("Scaling")]
    public float _setVisualScale = 1f;
    public bool _RefreshScale;

    [Header("Shader")]
    public bool _RefreshShader;

    [Header("Tint Conditions")]
    public float _smoothTintTime = 2.5f;
    public float _shineSmoothTime = 4.6f;

    public Color _defaultColor = Color.white;

    private void Start()
    {
        if (_findRendersOnStart)
        {
            FindRenders();
        }
    }

    private void Update()
    {
        Handle_RefreshShader();
        Handle_RefreshScale();
    }

    public void FindRenders()
    {
        // Replaces both arrays with renderers on this object and its children; _dynamicObjRenders
        // is left as it is.
        _skinnedObjRenders = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        _objRenders = gameObject.GetComponentsInChildren<MeshRenderer>();
    }

    public void Enable_RefreshScale() => _RefreshScale = true;

    /// <summary>
    /// Cancelling the pending close restarts the window, since the next Handle_RefreshShader
    /// schedules a fresh 1.25 s; Enable_RefreshScale has no cancel, so repeat calls do not extend
    /// its 0.95 s.
    /// </summary>
    public void Enable_RefreshShader() { _RefreshShader = true; CancelInvoke(nameof(Disable_RefreshShader)); }

    private void Disable_RefreshScale() => _RefreshScale = false;

    private void Disable_RefreshShader() => _RefreshShader = false;

    #region REFRESH RENDERER SCALE

    private void Handle_RefreshScale()
    {
        if (!_RefreshScale)
        {
            return;
        }

        if (!_objModel)
        {
            return;
        }

        // Factor 12.65 × deltaTime is about 0.21 per frame at 60 fps, and from roughly 0.08 s per
        // frame it reaches 1 and Lerp snaps to the target.
        _objModel.transform.localScale = Vector3.Lerp(_objModel.transform.localScale, Vector3.one * _setVisualScale, 12.65f * Time.deltaTime);

        if (!IsInvoking(nameof(Disable_RefreshScale)))
        {
            // The close is scheduled only once, on the window's first frame.
            Invoke(nameof(Disable_RefreshScale), 0.95f);
        }
    }

    #endregion

    #region REFRESH MESH SHADER

    private void Handle_RefreshShader()
    {
        if (_RefreshShader)
        {
            if (!_objModel)
            {
                return;
            }

            // Nothing to fade when all three collections are empty.
            if (_skinnedObjRenders.Length == 0 && _objRenders.Length == 0 && _dynamicObjRenders.Count == 0)
            {
                return;
            }

            foreach (var _render in _skinnedObjRenders)
            {
                if (_render == null)
                {
                    continue;
                }

                // Renderer.materials returns this renderer's own material instances, so the edited
                // array is assigned back and other renderers are unaffected.
                var materials = _render.materials;

                for (var j = 0; j < materials.Length; j += 1)
                {
                    // HasProperty guards skip materials that lack the tint or shine property.
                    if (materials[j].HasProperty(_TINT))
                    {
                        // The window closes after 1.25 s, so values may stop short of
                        // _defaultColor and 0.
                        materials[j].SetColor(_TINT, Color.Lerp(materials[j].GetColor(_TINT), _defaultColor, _smoothTintTime * Time.deltaTime));
                    }

                    if (materials[j].HasProperty(_SHINE))
                    {
                        materials[j].SetFloat(_SHINE, Mathf.Lerp(materials[j].GetFloat(_SHINE), 0, _shineSmoothTime * Time.deltaTime));
                    }
                }

                _render.materials = materials;
            }

            foreach (var _render in _objRenders)
            {
                if (_render == null)
                {
                    continue;
                }

                var materials = _render.materials;

                for (var j = 0; j < materials.Length; j += 1)
                {
                    if (materials[j].HasProperty(_TINT))
                    {
                        materials[j].SetColor(_TINT, Color.Lerp(materials[j].GetColor(_TINT), _defaultColor, _smoothTintTime * Time.deltaTime));
                    }

                    if (materials[j].HasProperty(_SHINE))
                    {
                        materials[j].SetFloat(_SHINE, Mathf.Lerp(materials[j].GetFloat(_SHINE), 0, _shineSmoothTime * Time.deltaTime));
                    }
                }

                _render.materials = materials;
            }

            foreach (var _render in _dynamicObjRenders)
            {
                if (_render == null)
                {
                    continue;
                }

                var materials = _render.materials;

                for (var j = 0; j < materials.Length; j += 1)
                {
                    if (materials[j].HasProperty(_TINT))
                    {
                        materials[j].SetColor(_TINT, Color.Lerp(materials[j].GetColor(_TINT), _defaultColor, _smoothTintTime * Time.deltaTime));
                    }

                    if (materials[j].HasProperty(_SHINE))
                    {
                        materials[j].SetFloat(_SHINE, Mathf.Lerp(materials[j].GetFloat(_SHINE), 0, _shineSmoothTime * Time.deltaTime));
                    }
                }

                _render.materials = materials;
            }

            // The window's first frame schedules its end 1.25 s later.
            if (!IsInvoking(nameof(Disable_RefreshShader)))
            {
                Invoke(nameof(Disable_RefreshShader), 1.25f);
            }
        }
    }

    /// <summary>
    /// Writes all four values to every material with no HasProperty or _objModel check, and no
    /// window eases them back.
    /// </summary>
    public void Apply_ColorAdjustShaderParams(float _h, float _s, float _b, float _c)
    {
        foreach (var _render in _skinnedObjRenders)
        {
            if (_render == null)
            {
                continue;
            }

            var materials = _render.materials;

            for (var j = 0; j < materials.Length; j += 1)
            {
                materials[j].SetFloat(_HUE, _h);
                materials[j].SetFloat(_SATURATION, _s);
                materials[j].SetFloat(_BRIGHTNESS, _b);
                materials[j].SetFloat(_CONTRAST, _c);
            }

            _render.materials = materials;
        }

        foreach (var _render in _objRenders)
        {
            if (_render == null)
            {
                continue;
            }

            var materials = _render.materials;

            for (var j = 0; j < materials.Length; j += 1)
            {
                materials[j].SetFloat(_HUE, _h);
                materials[j].SetFloat(_SATURATION, _s);
                materials[j].SetFloat(_BRIGHTNESS, _b);
                materials[j].SetFloat(_CONTRAST, _c);
            }

            _render.materials = materials;
        }

        foreach (var _render in _dynamicObjRenders)
        {
            if (_render == null)
            {
                continue;
            }

            var materials = _render.materials;

            for (var j = 0; j < materials.Length; j += 1)
            {
                materials[j].SetFloat(_HUE, _h);
                materials[j].SetFloat(_SATURATION, _s);
                materials[j].SetFloat(_BRIGHTNESS, _b);
                materials[j].SetFloat(_CONTRAST, _c);
            }

            _render.materials = materials;
        }
    }

    /// <summary>
    /// Sets the tint at once, with no HasProperty check; an open shader refresh window then eases
    /// it back toward _defaultColor.
    /// </summary>
    public void Tint_Shader(Color _color)
    {
        if (!_objModel)
        {
            return;
        }

        if (_skinnedObjRenders.Length == 0 && _objRenders.Length == 0 && _dynamicObjRenders.Count == 0)
        {
            return;
        }

        foreach (var _render in _skinnedObjRenders)
        {
            if (_render == null)
            {
                continue;
            }

            var materials = _render.materials;

            for (var j = 0; j < materials.Length; j += 1)
            {
                materials[j].SetColor(_TINT, _color);
            }

            _render.materials = materials;
        }

        foreach (var _render in _objRenders)
        {
            if (_render == null)
            {
                continue;
            }

            var materials = _render.materials;

            for (var j = 0; j < materials.Length; j += 1)
            {
                materials[j].SetColor(_TINT, _color);
            }

            _render.materials = materials;
        }

        foreach (var _render in _dynamicObjRenders)
        {
            if (_render == null)
            {
                continue;
            }

            var materials = _render.materials;

            for (var j = 0; j < materials.Length; j += 1)
            {
                materials[j].SetColor(_TINT, _color);
            }

            _render.materials = materials;
        }
    }

    /// <summary>
    /// Sets shine at once on all materials; an open refresh window eases it back toward 0.
    /// </summary>
    public void Shine_Shader(float _value)
    {
        if (!_objModel)
        {
            return;
        }

        if (_skinnedObjRenders.Length == 0 && _objRenders.Length == 0 && _dynamicObjRenders.Count == 0)
        {
            return;
        }

        foreach (var _render in _skinnedObjRenders)
        {
            if (_render == null)
            {
                continue;
            }

            var materials = _render.materials;

            for (var j = 0; j < materials.Length; j += 1)
            {
                materials[j].SetFloat(_SHINE, _value);
            }

            _render.materials = materials;
        }

        foreach (var _render in _objRenders)
        {
            if (_render == null)
            {
                continue;
            }

            var materials = _render.materials;

            for (var j = 0; j < materials.Length; j += 1)
            {
                materials[j].SetFloat(_SHINE, _value);
            }

            _render.materials = materials;
        }

        foreach (var _render in _dynamicObjRenders)
        {
            if (_render == null)
            {
                continue;
            }

            var materials = _render.materials;

            for (var j = 0; j < materials.Length; j += 1)
            {
                materials[j].SetFloat(_SHINE, _value);
            }

            _render.materials = materials;
        }
    }

    #endregion

}
