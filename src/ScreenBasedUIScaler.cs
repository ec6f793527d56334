/*
 * Computes two UI scale factors, one for text and one for visual elements, and signals dependants
 * through SetChanged. UpdateScale runs once after AwakeEx and can be called again; GetScale
 * returns its last result. The manual path uses the inspector values as they are. Otherwise fixed
 * platform values or a width-based interpolation are chosen, and both factors are then capped as
 * the aspect ratio approaches 4:3.
 */
using ZALVETIA.Essentials;
using System.Collections;
using UnityEngine;

public class ScreenBasedUIScaler : SingletonInitializationBehaviour<ScreenBasedUIScaler>
{
    public enum Mode
    {
        TextElements,
        VisualElements,
    }

    #region Settings

    /// <summary>
    /// Fallback physical widths in centimetres, used when the measured width is 0 on their
    /// platform, plus a fixed width for one screen resolution.
    /// </summary>
    const float defaultMobileCM = 11;
    const float iPhoneXCM = 13.5f;
    const float defaultSwitchHandheldCM = 13.7f;
    const float defaultVitaCM = 18.36f;
    const float defaultWebGLCM = 30;

    [Header("Settings", order = 0)]
    [Header("Manual Scale?", order = 1)]
    [SerializeField]
    private bool useManualScale = false;

    #endregion

    #region References

    [Header("Reference-Sizes", order = 0)]

    [Header("Small Devices", order = 1)]
    [Tooltip("devices with width <= this are categorized small")]
    [SerializeField]
    private float smallDeviceWidthThreshold_CM = 10;
    [Tooltip("UI Text Scale for small devices")]
    [SerializeField]
    private float smallDeviceScaleText = 2f;
    [Tooltip("UI Scale for small devices")]
    [SerializeField]
    private float smallDeviceScaleVisual = 2f;

    [Header("Large Devices", order = 1)]
    [Tooltip("devices with width >= this are categorized large")]
    [SerializeField]
    private float largeDeviceWidthThreshold_Cm = 20;
    [Tooltip("UI Text Scale for large devices")]
    [SerializeField]
    private float largeDeviceScaleText = 1f;
    [Tooltip("UI Scale for large devices")]
    [SerializeField]
    private float largeDeviceScaleVisual = 1f;

    [SerializeField]
    float manualScaleText = 1;
    [SerializeField]
    float manualScaleVisual = 1;

    [Header("Static Scales")]
    [SerializeField]
    private float scaleStandaloneText = 1;
    [SerializeField]
    private float scaleStandaloneVisuals = 1;
    [SerializeField]
    private float scaleTVConsolesText = 1.5f;
    [SerializeField]
    private float scaleTVConsolesVisual = 1.5f;


    /// <summary>
    /// A value of 0 or less turns off this cap; the visual cap below works the same way.
    /// </summary>
    [SerializeField]
    float maxTextScaleFor_4_3 = 1.39f;
    [SerializeField]
    float maxVisualScaleFor_4_3 = 1.26f;


    /// <summary>
    /// Start at 1 so GetScale gives a usable value before the first UpdateScale has run.
    /// </summary>
    float scaleFactorText = 1;
    float scaleFactorVisual = 1;

    public float GetScale(Mode mode)
    {
        if (mode == Mode.TextElements)
            return scaleFactorText;
        return scaleFactorVisual;
    }

    #endregion

    protected override IEnumerable AwakeEx()
    {
        yield return base.AwakeEx();
        UpdateScale();
    }

    public void UpdateScale()
    {
        if (useManualScale)
        {
            scaleFactorText = manualScaleText;
            scaleFactorVisual = manualScaleVisual;
            SetChanged();
            return;
        }

        // Zero marks "not yet chosen". Platforms that only adjust the width, and any platform the
        // switch does not list, leave it at 0 and fall into the width interpolation below.
        scaleFactorText = 0;
        scaleFactorVisual = 0;

        // On platforms with a fallback width, a result of 0 is treated as an unknown width.
        float screenWidthCM = ScreenDimension.GetScreenWidthInCm();
        Debug.Log("Detected screen width (cm): " + screenWidthCM);

        PlatformHelper.Platform platform = PlatformHelper.GetPlatform();

        switch (platform)
        {
            // The editor uses 1 for both factors, though the aspect-ratio cap below still applies.
            case PlatformHelper.Platform.Editor:
                scaleFactorText = 1;
                scaleFactorVisual = 1;
                break;
            case PlatformHelper.Platform.Windows:
            case PlatformHelper.Platform.Mac:
            case PlatformHelper.Platform.Linux:
            case PlatformHelper.Platform.WSA:
                scaleFactorText = scaleStandaloneText;
                scaleFactorVisual = scaleStandaloneVisuals;
                break;
            case PlatformHelper.Platform.XBoxOne:
            case PlatformHelper.Platform.PS4:
                scaleFactorText = scaleTVConsolesText;
                scaleFactorVisual = scaleTVConsolesVisual;
                break;
            case PlatformHelper.Platform.Ios:
            case PlatformHelper.Platform.Android:
            case PlatformHelper.Platform.WP8:
                if (screenWidthCM == 0)
                {
                    screenWidthCM = defaultMobileCM;
                }

                // check for iPhoneX screen format
                if (Screen.width == 2436 && Screen.height == 1125)
                {
                    // This exact resolution overrides even a measured width.
                    screenWidthCM = iPhoneXCM;
                }

                break;
            case PlatformHelper.Platform.Switch:
                if (screenWidthCM == 0)
                {
                    screenWidthCM = defaultSwitchHandheldCM;
                }
                break;
            case PlatformHelper.Platform.Vita:
                if (screenWidthCM == 0)
                {
                    screenWidthCM = defaultVitaCM;
                }
                break;
            case PlatformHelper.Platform.WebGL:
                if (screenWidthCM == 0)
                {
                    screenWidthCM = defaultWebGLCM;
                }
                break;
        }


        // Only the text factor is tested, so a configured platform text scale of 0 also lands here
        // and overwrites both factors. With the default thresholds of 10 and 20 cm and scales of 2
        // and 1, a 15 cm screen gives t = 0.5 and factors of 1.5. Anything under 10 cm gets 2 and
        // anything over 20 cm gets 1.
        if (scaleFactorText == 0)
        {
            // screenWidth -> [small, large]
            float screenWidthClamped = Mathf.Clamp(screenWidthCM, smallDeviceWidthThreshold_CM, largeDeviceWidthThreshold_Cm);
            float t = Mathf.InverseLerp(smallDeviceWidthThreshold_CM, largeDeviceWidthThreshold_Cm, screenWidthClamped);
            scaleFactorText = Mathf.Lerp(smallDeviceScaleText, largeDeviceScaleText, t);
            scaleFactorVisual = Mathf.Lerp(smallDeviceScaleVisual, largeDeviceScaleVisual, t);
        }

        // limit scaling for screen ratios approaching 4:3
        float screenRatio = (float)Screen.width / (float)Screen.height;
        // 1 means we have ratio 4/3 or below
        float _4_3_range = Mathf.Clamp01(Mathf.InverseLerp(16f / 9f, 4f / 3f, screenRatio));

        // The cap's weight grows from 0 at 16:9 or wider to 1 at 4:3 or narrower. For example,
        // text 1.5 at a ratio midway between them (about 1.556) gives a weight of 0.5 and a cap of
        // Lerp(1.5, 1.39, 0.5) = 1.445; at 4:3 the result is 1.39. Because of Min, a factor
        // already below the cap is left unchanged.
        if (maxTextScaleFor_4_3 > 0)
        {
            float maxTextScaleForCurrentScreenRatio = Mathf.Lerp(scaleFactorText, maxTextScaleFor_4_3, _4_3_range);
            scaleFactorText = Mathf.Min(scaleFactorText, maxTextScaleForCurrentScreenRatio);
        }
        if (maxVisualScaleFor_4_3 > 0)
        {
            float maxVisualScaleForCurrentScreenRatio = Mathf.Lerp(scaleFactorVisual, maxVisualScaleFor_4_3, _4_3_range);
            scaleFactorVisual = Mathf.Min(scaleFactorVisual, maxVisualScaleForCurrentScreenRatio);
        }

        Debug.Log("Using UI Scale Factors text=" + scaleFactorText + " visuals=" + scaleFactorVisual);
        // Called once both factors are final, just as on the manual path.
        SetChanged();
    }
}
