/*
 * Applies the shared UI scale from ScreenBasedUIScaler to the sibling CanvasScaler, on each
 * service change and, if refreshEachFrame is set, every frame. AwakeEx captures the original
 * reference resolution and pixels-per-unit once. Every update therefore divides the originals, so
 * scaling never compounds.
 */
using ZALVETIA.Essentials;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
public class ScreenBasedCanvasScaler : InitializationBehaviour
{
    CanvasScaler canvasScaler;
    [SerializeField]
    private float maxAllowedScale = -1;

    [SerializeField]
    public ScreenBasedUIScaler.Mode mode;
    Vector2 initialReferenceResolution;
    float initialReferencePixelsPerUnit;

    [Injected]
    ScreenBasedUIScaler screenBasedUIScaler;

    [SerializeField]
    public bool refreshEachFrame = false;

    /// <summary>
    /// Recomputed on each read. With scale 2 and a cap of 1.5 it yields 1.5.
    /// </summary>
    public float ActualScaleFactor
    {
        get
        {
            if (maxAllowedScale != -1)
                return Mathf.Min(screenBasedUIScaler.GetScale(mode), maxAllowedScale);
            else
                return screenBasedUIScaler.GetScale(mode);
        }
    }

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), this.GetService(out screenBasedUIScaler));
        canvasScaler = GetComponent<CanvasScaler>();
        initialReferenceResolution = canvasScaler.referenceResolution;
        initialReferencePixelsPerUnit = canvasScaler.referencePixelsPerUnit;
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        UpdateScale();
    }

    private void Update()
    {
        if (refreshEachFrame)
            UpdateScale();
    }

    /// <summary>
    /// In text mode, a text factor of 2 with a visual factor of 1.5 turns pixels-per-unit 100 into
    /// 100 * 1.5 / 2 = 75. In visual mode the uncapped ratio is 1, so the value stays 100.
    /// </summary>
    public void UpdateScale()
    {
        // A smaller reference resolution enlarges the UI in scale-with-screen-size mode: 1920x1080
        // at factor 2 becomes 960x540.
        canvasScaler.referenceResolution = initialReferenceResolution / ActualScaleFactor;

        // This is scaled only when scaling up. At a factor of 1 or below, the initial value is used.
        if (ActualScaleFactor > 1.0f)
            canvasScaler.referencePixelsPerUnit = initialReferencePixelsPerUnit * screenBasedUIScaler.GetScale(ScreenBasedUIScaler.Mode.VisualElements) / ActualScaleFactor;
        else
            canvasScaler.referencePixelsPerUnit = initialReferencePixelsPerUnit;
    }
}
