using Steamworks;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

#if CS_UserHandling
using ZALVETIA.UserHandling;
#endif

#if CS_Essentials
using ZALVETIA.Essentials;
#endif

#if CS_PlatformUtils_Steam
using ZALVETIA.PlatformUtils.Steam;
#endif

namespace ZALVETIA.GamersNetwork
{
    /// <summary>
    /// Steam implementation of GamersNetworkImplementationBase.
    /// </summary>
    public class GamersNetworkImplementation_Steam : GamersNetworkImplementationBase
    {
        const string leaderboardsFormatString = "https://steamcommunity.com/stats/{0}/leaderboards";
        const string achievementsFormatString = "https://steamcommunity.com/stats/{0}/achievements";

        const string STEAM_IMPLEMENTATION_ID = "Steam";

        public override string ImplementationId => STEAM_IMPLEMENTATION_ID;

        public override string DisplayName => STEAM_IMPLEMENTATION_ID;

        public override GamersNetworkImplementationFeatures SupportedFeatures => GamersNetworkImplementationFeatures.NativeShowAchievements |
                                                                                 GamersNetworkImplementationFeatures.NativeShowLeaderboards |
                                                                                 GamersNetworkImplementationFeatures.UserInformation |
                                                                                 GamersNetworkImplementationFeatures.ResetAchievements;

        Response statsRetrieveResponse = null;

        public override void Initialize(bool userAction, Response_Initialize response)
        {
            try
            {
                if (SteamManager.instance.State != SystemState.Initialized)
                {
                    response.Result = CallResult.ERROR;

                    return;
                }

                if (GamersNetwork.instance.AchievementsEnabled || GamersNetwork.instance.LeaderboardsEnabled)
                {
                    statsRetrieveResponse = new Response();

                    SteamUserStats.OnUserStatsReceived -= OnUserStatsReceived;
                    SteamUserStats.OnUserStatsReceived += OnUserStatsReceived;

                    if (!SteamUserStats.RequestCurrentStats())
                    {
                        statsRetrieveResponse.Result = CallResult.ERROR;
                    }
                }

                response.Result = CallResult.SUCCESS;
            }
            catch (Exception e)
            {
                Debug.LogError($"[GamersNetworkImplementation_Steam] Exception in Initialize:\n{e}");
                response.Result = CallResult.ERROR;
            }
        }

        void OnUserStatsReceived(SteamId id, Steamworks.Result result)
        {
            statsRetrieveResponse.Result = result == Steamworks.Result.OK ? CallResult.SUCCESS : CallResult.ERROR;
        }

        public override void DeInitialize(Response response)
        {
            SteamUserStats.OnUserStatsReceived -= OnUserStatsReceived;
            if(statsRetrieveResponse != null)
            {
                statsRetrieveResponse.Cancel();
            }

            response.Result = CallResult.SUCCESS;
        }

        public override async void LoadAchievements(Response_Achievements response)
        {
            await statsRetrieveResponse;

            if (statsRetrieveResponse.Result == CallResult.ERROR)
            {
                response.Result = CallResult.ERROR;
                return;
            }

            try
            {
                response.Data = new List<AchievementRemoteData>();
                foreach (var steamAchievement in SteamUserStats.Achievements)
                {
                    var remoteKey = $"Steam_achievement_lastReported_{steamAchievement.Identifier}";
                    response.Data.Add(new AchievementRemoteData()
                    {
                        AchievementId = steamAchievement.Identifier,
                        Progress = steamAchievement.State ? 100f : PlayerPrefs.HasKey(remoteKey) ? Mathf.Min(99.9f, PlayerPrefs.GetFloat(remoteKey)) : 0f
                    });
                }
                response.Result = CallResult.SUCCESS;
            }
            catch (Exception e)
            {
                Debug.LogError($"[GamersNetworkImplementation_Steam] Exception in LoadAchievements:\n{e}");
                response.Result = CallResult.ERROR;
            }
        }

        public override void ReportAchievement(string remoteAchievementId, float progress, Response response)
        {
            try
            {
                var remoteKey = $"Steam_achievement_lastReported_{remoteAchievementId}";

                if (progress > 99.9f)
                {
                    PlayerPrefs.SetFloat(remoteKey, progress);

                    var steamAchievement = SteamUserStats.Achievements.First(a => a.Identifier == remoteAchievementId);

                    var result = steamAchievement.Trigger(true);
                    if (result)
                    {
                        PlayerPrefs.SetFloat(remoteKey, 100f);
                    }
                }
                else
                {
                    var value = 0f;
                    if (PlayerPrefs.HasKey(remoteKey))
                    {
                        value = PlayerPrefs.GetFloat(remoteKey);
                    }

                    if ((int)(progress / 10f) > (int)(value / 10f))
                    {
                        SteamUserStats.IndicateAchievementProgress(remoteAchievementId, (int)progress, 100);
                    }
                    PlayerPrefs.SetFloat(remoteKey, progress);
                }

                SteamUserStats.StoreStats();

                response.Result = CallResult.SUCCESS;
            }
            catch (Exception e)
            {
                Debug.LogError($"[GamersNetworkImplementation_Steam] Exception in ReportAchievement:\n{e}");
                response.Result = CallResult.ERROR;
            }
        }

        public override async void ReportLeaderboardScore(string remoteLeaderboardId, long score, Response response)
        {
            try
            {
                var leaderboard = await SteamUserStats.FindLeaderboardAsync(remoteLeaderboardId);
                if (leaderboard == null)
                {
                    Debug.Log($"[GamersNetworkImplementation_Steam] Leaderboard with remoteId {remoteLeaderboardId.Quoted()} not found!");
                    response.Result = CallResult.ERROR;
                    return;
                }

                var result = await leaderboard?.SubmitScoreAsync((int)score);
                response.Result = result != null ? CallResult.SUCCESS : CallResult.ERROR;
            }
            catch (Exception e)
            {
                Debug.LogError($"[GamersNetworkImplementation_Steam] Exception in ReportLeaderboardScore:\n{e}");
                response.Result = CallResult.ERROR;
            }
        }

        public override void ResetAchievements(Response response)
        {
            try
            {
                SteamUserStats.ResetAll(true);

                foreach (var achievement in SteamUserStats.Achievements) 
                {
                    var remoteKey = $"Steam_achievement_lastReported_{achievement.Identifier}";
                    if (PlayerPrefs.HasKey(remoteKey))
                    {
                        PlayerPrefs.DeleteKey(remoteKey);
                    }
                    achievement.Clear();
                }

                response.Result = CallResult.SUCCESS;
            }
            catch (Exception e)
            {
                Debug.LogError($"[GamersNetworkImplementation_Steam] Exception in ReportLeaderboardScore:\n{e}");
                response.Result = CallResult.ERROR;
            }
        }

        public override void ShowAchievements(Response response)
        {
            try
            {
                if (SteamUtils.IsOverlayEnabled)
                {
                    SteamFriends.OpenOverlay("achievements");
                }
                else
                {
                    Application.OpenURL(string.Format(achievementsFormatString, SteamManager.instance.SteamAppId));
                }

                response.Result = CallResult.SUCCESS;
            }
            catch (Exception e)
            {
                Debug.LogError($"[GamersNetworkImplementation_Steam] Exception in ShowAchievements:\n{e}");
                response.Result = CallResult.ERROR;
            }
        }

        public override void ShowLeaderboard(string remoteLeaderboardId, Response response)
        {
            try
            {
                if (SteamUtils.IsOverlayEnabled)
                {
                    SteamFriends.OpenWebOverlay(string.Format(leaderboardsFormatString, SteamManager.instance.SteamAppId), false);
                }
                else
                {
                    Application.OpenURL(string.Format(leaderboardsFormatString, SteamManager.instance.SteamAppId));
                }

                response.Result = CallResult.SUCCESS;
            }
            catch (Exception e)
            {
                Debug.LogError($"[GamersNetworkImplementation_Steam] Exception in ShowLeaderboard:\n{e}");
                response.Result = CallResult.ERROR;
            }
        }
    }
}
