/*
 * Wraps the Steamworks client's startup and shutdown in a singleton lifecycle and supplies the
 * game language from Steam. Initialize moves State from NotInitialized through Initializing to
 * Initialized. If Steam asks for a relaunch, if init throws, or if the app is not subscribed, it
 * quits the app and resets State to NotInitialized. A load-time hook registers GetSystemLanguage
 * with LanguageSelector, and that method waits until the singleton exists and has finished
 * initializing before reading SteamApps.
 */
using System;
using System.Threading.Tasks;
using Steamworks;
using UnityEngine;
using ZALVETIA.Essentials;

[DisallowMultipleComponent]
public class SteamManager : ZALVETIA.Essentials.SingletonSystem<SteamManager>
{
    [SerializeField]
    private uint _steamAppId;

    public uint SteamAppId => _steamAppId;

    /// <summary>
    /// Static, so it runs after the first scene loads whether or not a SteamManager instance exists
    /// yet.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(loadType: RuntimeInitializeLoadType.AfterSceneLoad)]
    public static void LanguageHook()
    {
        Debug.Log($"[SteamManager] Language Hook");

        LanguageSelector.LanguageHook = GetSystemLanguage;
    }

    /// <summary>
    /// Declared async void, so callers cannot await it and only see the result through State.
    /// </summary>
    protected override async void Initialize(bool userAction)
    {
        switch (State)
        {
            case SystemState.Initialized:
            case SystemState.Active:
                //Already initialized or active.
                return;
            case SystemState.NotInitialized:
                try
                {
                    State = SystemState.Initializing;

                    // A true result means Steam will relaunch the game through the client, so this
                    // process quits instead of continuing.
                    if(SteamClient.RestartAppIfNecessary(SteamAppId))
                    {
                        AppStateHandler.Quit();
                        State = SystemState.NotInitialized;
                        return;
                    }

                    if (DebugLog)
                        Debug.Log("[SteamManager] SteamClient.Init()");

                    SteamClient.Init(SteamAppId, true);

                    // SteamApps.IsSubscribed is read only after a successful Init, since it
                    // queries the running client.
                    if (!IsGameListedInSteamLib())
                    {
                        Debug.Log("[SteamManager] Game not listed in Steam Library!");
                        AppStateHandler.Quit();
                        State = SystemState.NotInitialized;
                        return;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError($"[SteamManager] Exception calling SteamClient.Init():\n{e}");

                    AppStateHandler.Quit();
                    State = SystemState.NotInitialized;
                    return;
                }
                // Reached only when the try block finishes without one of its early returns.
                State = SystemState.Initialized;
                return;
            case SystemState.Initializing:
                // A second call made during startup polls until the first call moves State on,
                // then returns whether that call succeeded or failed.
                while (State == SystemState.Initializing)
                    await Task.Yield();
                return;
            default:
                Debug.LogError($"[SteamManager] Tried to initialize SteamManager while in State {State}.");
                return;
        }
    }

    public override void DeInitialize()
    {
        State = SystemState.DeInitializing;

        // If Shutdown throws, the error is logged and State still ends as NotInitialized.
        try
        {
            SteamClient.Shutdown();
        }
        catch (Exception e)
        {
            Debug.LogError($"[SteamManager] SteamClient.Shutdown exception:\n{e}");
            State = SystemState.NotInitialized;
        }

        State = SystemState.NotInitialized;
    }

    /// <summary>
    /// Uses the actual steam language to return language. Used to match installed files
    /// For a list of game languages possible, see : https://partner.steamgames.com/doc/store/localization/languages
    /// </summary>
    private static async Task<Localizer.LanguageId> GetSystemLanguage()
    {
        // Reading SteamApps before Init finishes is not meaningful, so this waits; the await never
        // ends if no instance is ever created.
        while (!SingletonInitializationBehaviour<SteamManager>.DoesSingletonInstanceExist(false) || SingletonInitializationBehaviour<SteamManager>.instance.InitializationPending)
            await Task.Yield();

        var steamLanguage = SteamApps.GameLanguage;
        //Language codes: https://partner.steamgames.com/doc/store/localization/languages
        switch (steamLanguage)
        {
            case "koreana":
                steamLanguage = Localizer.LanguageId.Korean.ToString();
                break;
            case "schinese":
                steamLanguage = Localizer.LanguageId.ChineseSimplified.ToString();
                break;
            case "tchinese":
                steamLanguage = Localizer.LanguageId.ChineseTraditional.ToString();
                break;
        }
        if(Localizer.ParseLanguageIdByName(steamLanguage, out var parsedLanguage))
            return parsedLanguage;
        else
        {
            // Any name the parser rejects falls back to English rather than failing.
            Debug.Log($"[SteamManager] Unable to parse languageId {steamLanguage.Quoted()}. Returning English (fallback)");            
            return Localizer.LanguageId.English;
        }
    }

    ///<inheritdoc cref="SteamApps.IsSubscribed"/>
    public bool IsGameListedInSteamLib() => SteamApps.IsSubscribed;

    /// <param name="steamDlcAppId"> AppID of the DLC as setup using App Admin </param>
    /// <returns> Whether the given DLC is Unlocked</returns>
    public bool DLCUnlocked(uint steamDlcAppId) => SteamApps.IsDlcInstalled(new AppId { Value = steamDlcAppId });
}
