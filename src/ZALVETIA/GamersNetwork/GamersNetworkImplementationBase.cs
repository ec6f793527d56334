/*
 * Abstract ScriptableObject base that each platform implementation derives from, so
 * implementations exist as assets. Subclasses must supply the ids, initialization, achievement
 * loading and reporting. The optional features default to unsupported: SupportedFeatures is
 * Undefined, and ResetAchievements, ShowAchievements and ShowLeaderboard throw
 * NotSupportedException unless overridden.
 */
using System;
using ZALVETIA.Essentials;
using ZALVETIA.UserHandling;
using UnityEngine;

namespace ZALVETIA.GamersNetwork
{
    public abstract class GamersNetworkImplementationBase : ScriptableObject, IGamersNetworkImplementation
    {
        #region Config
        public abstract string ImplementationId { get; }
        public abstract string DisplayName { get; }
        #endregion

        public abstract void DeInitialize(Response response);
        public abstract void Initialize(bool userAction, Response_Initialize response);
        public abstract void LoadAchievements(Response_Achievements response);

        /// <summary>
        /// Defaults to the user currently held by the shared UserContext instance, so
        /// implementations that don't override it report that user.
        /// </summary>
        public virtual User User => UserContext.instance.CurrentUser;
        public abstract void ReportAchievement(string remoteAchievementId, float progress, Response response);
        public abstract void ReportLeaderboardScore(string remoteLeaderboardId, long score, Response response);

        public virtual GamersNetworkImplementationFeatures SupportedFeatures => GamersNetworkImplementationFeatures.Undefined;
        public virtual void ResetAchievements(Response response)
        {
            throw new NotSupportedException();
        }
        public virtual void ShowAchievements(Response response)
        {
            throw new NotSupportedException();
        }
        public virtual void ShowLeaderboard(string remoteLeaderboardId,Response response)
        {
            throw new NotSupportedException();
        }
    }
}
