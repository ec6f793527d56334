/*
 * Keeps a filtered, sorted list of the screen resolutions the game accepts and forces the window
 * onto one of them. On awake, and whenever the full-screen mode changes, the list is rebuilt from
 * Screen.resolutions and the largest accepted resolution that fits the current screen is applied.
 * A mode change can arrive through the FullScreenMode setter or from outside, which Update
 * notices. lastFullScreenMode records the last handled mode and starts at the enum default, so a
 * game that starts in another mode is rebuilt once more from the first Update. SetResolution waits
 * one frame before notifying listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.CheatGui;
using UnityEngine;

public class ResolutionManager : SingletonInitializationBehaviour<ResolutionManager>
{
    /// <summary>
    /// Filter limits used in CreateSupportedResolutionsList. For example, 800x600 fails the width
    /// limit, 1280x720 fails the height limit, and 2560x1080 (ratio 2.370) lies between 4/3 and
    /// 2.389 and passes.
    /// </summary>
    public int minResX = 1024;
    public int minResY = 768;
    public float minRatio = (4 / 3f);
    public float maxRatio = 2.389f;

    [CheatGuiDisplayable(false)]
    public Resolution CurrentAppResolution
    {
        // In exclusive or full-screen-window mode this returns the display's current resolution.
        // In windowed modes it returns the window size combined with the display refresh rate.
        get
        {
            if (Screen.fullScreenMode != FullScreenMode.Windowed && Screen.fullScreenMode != FullScreenMode.MaximizedWindow)
            {
                return Screen.currentResolution;
            }

            return new Resolution()
            {
                width = Screen.width,
                height = Screen.height,
                refreshRate = Screen.currentResolution.refreshRate
            };
        }
        set
        {
            // Keeps the current full-screen mode and changes only the size.
            SetResolution(value, FullScreenMode);
        }
    }

    [CheatGuiDisplayable(false)]
    public string SupportedResolutionsDebug
    {
        get
        {
            var strings = SupportedResolutions.Select(x => x.ToString());
            // The empty case is handled first because Aggregate throws on an empty sequence. Each
            // Count() call enumerates the projection again.
            if (strings.Count() == 0)
                return "NONE";

            if (strings.Count() == 1)
                return strings.First();

            return strings.Aggregate((s1, s2) => s1 + "\n" + s2);
        }
    }

    [CheatGuiDisplayable(false)]
    public string AllResolutionsDebug
    {
        get
        {
            var strings = Screen.resolutions.Select(x => x.ToString());
            if (strings.Count() == 0)
                return "NONE";

            if (strings.Count() == 1)
                return strings.First();

            return strings.Aggregate((s1, s2) => s1 + "\n" + s2);
        }
    }

    private List<Resolution> supportedResolutions = new List<Resolution>();

    /// <summary>
    /// Each read returns a new copy, so callers can change their list without affecting the
    /// manager's list.
    /// </summary>
    public List<Resolution> SupportedResolutions => new(supportedResolutions);

    [CheatGuiDisplayable(false)]
    internal FullScreenMode FullScreenMode
    {
        get
        {
            return Screen.fullScreenMode;
        }
        set
        {
            // Only a real change of mode triggers a rebuild of the list and a new
            // Screen.SetResolution call.
            if (value == Screen.fullScreenMode)
                return;

            Debug.Log($"[ResolutionManager] Setting FullScreenMode to {value}", this);

            UpdateFullscreenModeChange(value);
        }
    }

    [CheatGuiDisplayable(false)]
    public Vector2 ScreenSize
    {
        get
        {
            return new Vector2(Screen.width, Screen.height);
        }
    }

    [CheatGuiDisplayable(false)]
    public Vector2 DisplaySize
    {
        get
        {
            return new Vector2(Display.main.renderingWidth, Display.main.renderingHeight);
        }
    }

    [CheatGuiDisplayable(false)]
    public bool Fullscreen
    {
        get
        {
            return Screen.fullScreen;
        }
    }

    public event Action ResolutionChanged;
    private FullScreenMode lastFullScreenMode;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx());

        // The list must exist before EnforceSupportedResolution runs, because that method reads
        // it.
        CreateSupportedResolutionsList(Screen.fullScreenMode);
        EnforceSupportedResolution(Screen.fullScreenMode);
    }

    private void EnforceSupportedResolution(FullScreenMode mode)
    {
        // On non-standalone platforms the list is still built, but the resolution is left as it
        // is.
        if (!PlatformHelper.IsStandalonePlatform())
            return;

        // The list is sorted largest first, so the first match is the biggest entry that fits
        // inside the current screen. For example, with 2560x1440, 1920x1080 and 1280x1024 and a
        // 2000x1200 screen, 1920x1080 is chosen.
        var current = supportedResolutions.FirstOrDefault(x => x.width <= Screen.width && x.height <= Screen.height);
        // If nothing fits, FirstOrDefault yields a zero-sized Resolution, and the smallest entry
        // is used instead. Last() does not fail because the list always holds at least one entry.
        if (current.height == 0 || current.width == 0)
        {
            current = supportedResolutions.Last();
        }

        SetResolution(current, mode);
    }

    /// <summary>
    /// Set while a delayed check is pending, so Update starts at most one check at a time.
    /// </summary>
    private bool externalCheck;

    private void Update()
    {
        if (externalCheck)
            return;

        if (FullScreenMode != lastFullScreenMode)
        {
            DelayExternalChangeCheck();
        }
    }

    private async void DelayExternalChangeCheck()
    {
        externalCheck = true;

        try
        {
            // Wait for end of current frame
            int frame = Time.frameCount;
            // Waits until Time.frameCount moves past the starting frame, so the mode is compared
            // again one frame later.
            while (Time.frameCount <= frame)
                await Task.Yield();

            // If the FullScreenMode setter ran in the meantime, lastFullScreenMode already matches
            // and nothing happens.
            if (FullScreenMode != lastFullScreenMode)
            {
                Debug.Log($"[ResolutionManager] Detected external fullscreenMode change [{lastFullScreenMode}] -> [{FullScreenMode}] ");

                UpdateFullscreenModeChange(FullScreenMode);
            }
        }
        finally
        {
            // Cleared in finally, so Update can start new checks even if the update throws.
            externalCheck = false;
        }
    }

    private void UpdateFullscreenModeChange(FullScreenMode mode)
    {
        // The mode is recorded first, so Update stops treating it as a pending change.
        lastFullScreenMode = mode;
        CreateSupportedResolutionsList(mode);
        EnforceSupportedResolution(mode);
    }

    private async void SetResolution(Resolution res, FullScreenMode mode)
    {
        Debug.Log($"[ResolutionManager] Setting resolution to {res} - {mode}", this);

        Screen.SetResolution(res.width, res.height, mode, res.refreshRate);
        int frame = Time.frameCount;
        // Waits one frame so the new screen state can be read before the windowed check and the
        // notifications.
        while (Time.frameCount <= frame)
            await Task.Yield();
        if (mode == FullScreenMode.Windowed || mode == FullScreenMode.MaximizedWindow)
        {
            // In windowed modes, if the screen still reports full screen after that frame, full
            // screen is switched off explicitly.
            if (Screen.fullScreen)
            {
                Debug.Log($"[ResolutionManager] Setting fullscreen to false", this);
                Screen.fullScreen = false;
            }
        }
        // Fires after every call, even when the size did not change.
        ResolutionChanged?.Invoke();
        SetChanged();
    }

    private void CreateSupportedResolutionsList(FullScreenMode mode)
    {
        supportedResolutions.Clear();

        float epsilon = 0.001f;
        // Create list of all possible resolutions, order by ascending resolution, ascending refreshTime
        supportedResolutions = Screen.resolutions.ToList();

        // Outside exclusive full screen the refresh rate is zeroed, so entries that differ only by
        // rate merge in Distinct. For example, 1920x1080 at 60 and at 144 become one 1920x1080
        // entry with rate 0.
        if (mode != FullScreenMode.ExclusiveFullScreen)
        {
            for (var i = 0; i < supportedResolutions.Count; i++)
            {
                var resolution = supportedResolutions[i];
                resolution.refreshRate = 0;
                supportedResolutions[i] = resolution;
            }
        }

        // epsilon lets ratios that lie a rounding step past a limit still pass.
        supportedResolutions =
            supportedResolutions
                .Distinct()
                .Where(x =>
                    x.width >= minResX &&
                    x.height >= minResY &&
                    (float)x.width / x.height >= minRatio - epsilon &&
                    (float)x.width / x.height <= maxRatio + epsilon)
                .ToList();

        // Descending order: biggest resolution first
        supportedResolutions.Sort((x, y) =>
        {
            // Sorts by width descending, then height, then refresh rate, so 1920x1200 comes before
            // 1920x1080.
            if (x.width < y.width) return 1;
            if (x.width > y.width) return -1;

            if (x.height < y.height) return 1;
            if (x.height > y.height) return -1;

            if (x.refreshRate < y.refreshRate) return 1;
            if (x.refreshRate > y.refreshRate) return -1;

            return 0;
        });

        // When every resolution is filtered out, the current app resolution is added, so callers
        // never receive an empty list.
        if (supportedResolutions.Count == 0)
        {
            supportedResolutions.Add(CurrentAppResolution);
        }
    }
}
