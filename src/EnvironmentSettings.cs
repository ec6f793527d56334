/*
 * Pushes scene lighting, sky, fog and overlay values from its inspector fields into global shader
 * properties, RenderSettings, an optional directional light and an optional sharp-shadow
 * component. It runs in edit mode as well, applying the values once on enable and then every frame
 * only while animated is set. OnEnable records the shadow component's intensity before overwriting
 * it, and OnDisable writes that recorded value back, so the two calls pair up.
 */
using SharpShadowsToolkit;
using UnityEngine;

[ExecuteInEditMode]
public class EnvironmentSettings : MonoBehaviour {

    [Header("Directional Light")]
    public Light directionalLight;
    [ColorUsage(false, true)]
    public Color lightColor;

    [Header("Atmosphere")]
    public Color ambientColor;
    [ColorUsage(false, true)]
    public Color skyBottomColor;
    [ColorUsage(false, true)]
    public Color skyTopColor;
    [ColorUsage(false, true)]
    public Color skyHazeColor;
    public Vector2 skyHazePosition;
    public Vector2 skyHazeScale;
    public float skyGradientHeight;
    public float skyGradientPower;
    public float skyBrightness;

    [Header("Fog")]
    public bool useFog;
    public FogModeEnum fogMode;
    public float fogStart = -1000f;
    public float fogEnd = 4500f;
    [Range(0.0005f, 0.01f)]
    public float exponetialFogDensity = 0.001f;
    public Color fogColor;

    [Header("Foreground")]
    [ColorUsage(false, false)]
    public Color foregroundTintColor;

    [Header("Objects")]
    [Range(0, 1)]
    public float shadingStrength = 0.5f;


    [Header("Overlay")]

    [Range(-1, 1)]
    public float desaturateColors;
    [Range(0, 3)]
    public float focusStrength = 1f;

    [Header("Sharp Shadows")]
    [Range(0, 1)]
    public float sharpShadowIntensity = 0.4f;
    [SerializeField]
    private ShowSharpShadows showSharpShadows = null;
    /// <summary>
    /// Sharp-shadow intensity seen at enable time, restored by OnDisable; unused when no shadow
    /// component is assigned.
    /// </summary>
    private float initialShadowIntensity;

    /// <summary>
    /// While false, field changes made after enabling are only applied when the component is
    /// enabled again.
    /// </summary>
    public bool animated;

    public void OnEnable() {
        if (showSharpShadows != null) {
            // Captured before SetValues below overwrites it, otherwise OnDisable would restore
            // this component's own setting.
            initialShadowIntensity = showSharpShadows.settings.shadowIntensity;
        }
        SetValues();
    }

    public void OnDisable() {
        if (showSharpShadows != null) {
            showSharpShadows.settings.shadowIntensity = initialShadowIntensity;
        }
    }

    private void Update() {
        if (animated) {
            SetValues();
        }
    }

    private void SetValues() {

        if(directionalLight != null) {
            // The light takes this object's rotation, so rotating this object aims the light.
            directionalLight.transform.rotation = transform.rotation;
            directionalLight.color = lightColor;
        }

        Shader.SetGlobalColor("AmbientColor", ambientColor);
        Shader.SetGlobalColor("SkyBottomColor", skyBottomColor);
        Shader.SetGlobalColor("SkyTopColor", skyTopColor);
        Shader.SetGlobalColor("SkyHazeColor", skyHazeColor);
        Shader.SetGlobalColor("ForegroundTintColor", foregroundTintColor);
        // The Vector2 values are widened to Vector4 with zero z and w.
        Shader.SetGlobalVector("HazePosition", skyHazePosition);
        Shader.SetGlobalVector("HazeScale", skyHazeScale);
        Shader.SetGlobalFloat("SkyGradientHeight", skyGradientHeight);
        Shader.SetGlobalFloat("SkyGradientPower", skyGradientPower);
        Shader.SetGlobalFloat("SkyBrightness", skyBrightness);
        Shader.SetGlobalFloat("ShadingContribution", shadingStrength);
        Shader.SetGlobalFloat("FocusStrength", focusStrength);
        Shader.SetGlobalFloat("DesaturateColors", desaturateColors);

        RenderSettings.fog = useFog;
        RenderSettings.fogColor = fogColor;
        // Start and end distances drive linear fog and density drives the exponential modes; all
        // of them are written whatever the mode.
        RenderSettings.fogStartDistance = fogStart;
        RenderSettings.fogEndDistance = fogEnd;
        RenderSettings.fogDensity = exponetialFogDensity;

        if (fogMode == FogModeEnum.Linear) {
            RenderSettings.fogMode = FogMode.Linear;
        } else if (fogMode == FogModeEnum.Exponential) {
            RenderSettings.fogMode = FogMode.Exponential;
        } else {
            RenderSettings.fogMode = FogMode.ExponentialSquared;
        }

        if (showSharpShadows != null) {
            showSharpShadows.settings.shadowIntensity = sharpShadowIntensity;
        }
    }

    /// <summary>
    /// Translated into Unity's FogMode by SetValues.
    /// </summary>
    public enum FogModeEnum {
        Linear, Exponential, ExponentialSquared
    }
}
