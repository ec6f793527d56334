/*
 * Drives UI visibility, text and sprites from the gamers network service and its user. Each
 * visibility component recomputes in OnServiceChanged after the base call. It first falls back to
 * the inherited invert value when the service isn't initialized or the binding is unbound.
 * Otherwise it tests the enabled flags or feature bit masks. GamersNetwork_UserBinding supplies
 * the implementation's current user as binding data, and the remaining user components read a User
 * through IBinding<User>.
 */
using System;
using ZALVETIA.Essentials;
using ZALVETIA.UserHandling;
using UnityEngine;

/// <summary>
/// Shown only when achievements are enabled on an initialized service and, unless
/// checkIfNativeAchievementsUI is cleared, the implementation also advertises
/// NativeShowAchievements.
/// </summary>
public class GamersNetwork_AchievementsEnabledVisibility : Visibility<ZALVETIA.GamersNetwork.GamersNetwork>
{
    [SerializeField, Tooltip("Check if the implementation supports native achievements ui. Can be set to false when own (ingame) achievements ui is designed")]
    public bool checkIfNativeAchievementsUI = true;

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        // Any state other than Initialized ends here with visibility set to the inherited invert
        // value, so Implementation is only read on an initialized service.
        if (this.Source.State != SystemState.Initialized)
        {
            this.SetVisible(invert, changedOnly : false);
            return;
        }

        if (this.checkIfNativeAchievementsUI)
        {
            this.SetVisible(this.Source.AchievementsEnabled && this.Source.Implementation.SupportedFeatures.HasFlag(ZALVETIA.GamersNetwork.GamersNetworkImplementationFeatures.NativeShowAchievements), changedOnly : false);
        }
        else
        {
            this.SetVisible(this.Source.AchievementsEnabled, changedOnly : false);
        }
    }
}

/// <summary>
/// Same rule as the achievements visibility, applied to LeaderboardsEnabled and
/// NativeShowLeaderboards.
/// </summary>
public class GamersNetwork_LeaderboardsEnabledVisibility : Visibility<ZALVETIA.GamersNetwork.GamersNetwork>
{
    [SerializeField, Tooltip("Check if the implementation supports native leaderboards ui. Can be set to false when own (ingame) leaderboards ui is designed")]
    public bool checkIfNativeLeaderboardsUI = true;

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        if (this.Source.State != SystemState.Initialized)
        {
            this.SetVisible(invert, changedOnly : false);
            return;
        }

        if (this.checkIfNativeLeaderboardsUI)
        {
            this.SetVisible(this.Source.LeaderboardsEnabled && this.Source.Implementation.SupportedFeatures.HasFlag(ZALVETIA.GamersNetwork.GamersNetworkImplementationFeatures.NativeShowLeaderboards), changedOnly : false);
        }
        else
        {
            this.SetVisible(this.Source.LeaderboardsEnabled, changedOnly : false);
        }
    }
}

public class GamersNetwork_SupportedFeatureVisibility : Visibility<ZALVETIA.GamersNetwork.GamersNetwork>
{
    [SerializeField]
    private bool checkSystemInitialized = true;

    [SerializeField]
    private ZALVETIA.GamersNetwork.GamersNetworkImplementationFeatures visibleOn;

    [SerializeField, Tooltip("false: any flag must match, true: all flags must match")]
    private bool allFlagsMustMatch;

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        // Clearing checkSystemInitialized lets the feature test run before initialization, guarded
        // only by the null check on Implementation that follows.
        if (this.checkSystemInitialized && this.Source.State != SystemState.Initialized)
        {
            this.SetVisible(invert, changedOnly : false);
            return;
        }

        if (this.Source.Implementation == null)
        {
            this.SetVisible(invert, changedOnly : false);
            return;
        }

        // With visibleOn = A|B and supported features = A, all-mode computes A == A|B, which is
        // false, while any-mode computes A != 0, which is true. With visibleOn left empty,
        // all-mode is always true and any-mode always false.
        if (this.allFlagsMustMatch)
        {
            this.SetVisible((this.Source.Implementation.SupportedFeatures & this.visibleOn) == this.visibleOn, changedOnly : false);
        }
        else
        {
            this.SetVisible((this.Source.Implementation.SupportedFeatures & this.visibleOn) != 0, changedOnly : false);
        }
    }
}

public class GamersNetwork_UserBinding : ServiceToBinding<ZALVETIA.GamersNetwork.GamersNetwork, ZALVETIA.UserHandling.User>
{
    protected override User GetData()
    {
        return this.Source.Implementation.User;
    }
}

/// <summary>
/// Applies the same mask test to the bound user's Features, and an unbound source yields the invert
/// value.
/// </summary>
public class GamersNetwork_UserBinding_SupportedFeatureVisibility : Visibility<IBinding<User>>
{
    [SerializeField]
    private User.UserFeatures visibleOn;

    [SerializeField, Tooltip("false: any flag must match, true: all flags must match")]
    private bool allFlagsMustMatch;

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        if (!this.Source.IsBound)
        {
            this.SetVisible(invert, changedOnly : false);
            return;
        }

        if (this.allFlagsMustMatch)
        {
            this.SetVisible((this.Source.Data.Features & this.visibleOn) == this.visibleOn, changedOnly : false);
        }
        else
        {
            this.SetVisible((this.Source.Data.Features & this.visibleOn) != 0, changedOnly : false);
        }
    }
}

public class GamersNetwork_UserNameText : UIText<IBinding<User>>
{
    protected override string GetText()
    {
        // An unbound source shows an empty string instead of reading Data.
        return this.Source.IsBound ? this.Source.Data.UserDisplayName : "";
    }
}

public class GamersNetwork_UserToUserImageSpriteBinding : BindingToBinding<User, Sprite>
{
    [SerializeField]
    private Sprite placeholder;

    /// <summary>
    /// lastPic and lastSprite cache the sprite built for one texture, so a new Sprite is created
    /// only when the user's picture reference changes.
    /// </summary>
    private Texture2D lastPic;

    private Sprite lastSprite;

    protected override Sprite GetData()
    {
        // The placeholder is returned as is and never passes through CleanUp, so it is never
        // destroyed here. A cached sprite stays alive until the picture changes or the component
        // is disabled.
        if (!this.Source.IsBound || this.Source.Data.UserPic == null)
        {
            return this.placeholder;
        }

        if (this.lastPic != this.Source.Data.UserPic)
        {
            this.CleanUp();
            this.lastPic    = this.Source.Data.UserPic;
            // The rect covers the whole texture and the pivot is its centre, so a 128x64 picture
            // gives Rect(0, 0, 128, 64).
            this.lastSprite = Sprite.Create(this.lastPic, new Rect(0, 0, this.lastPic.width, this.lastPic.height), new Vector2(0.5f, 0.5f));
        }

        return this.lastSprite;
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
        // Destroys the generated sprite on disable, so a later call rebuilds it from the current
        // picture.
        CleanUp();
    }

    private void CleanUp()
    {
        if (this.lastSprite != null)
        {
            // Only the sprite created above is destroyed; the texture itself is left untouched.
            UnityEngine.Object.Destroy(this.lastSprite);
        }

        this.lastPic    = null;
        this.lastSprite = null;
    }
}
