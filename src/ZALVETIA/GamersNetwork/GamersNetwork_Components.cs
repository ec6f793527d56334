/*
 * Unity UI buttons that forward clicks to the gamer network. The login and logout buttons call
 * Initialize and DeInitialize on the GamersNetwork instance given as Source, while the achievement
 * and leaderboard buttons call static GamersNetwork methods.
 */
using ZALVETIA.Essentials;
using ZALVETIA.UserHandling;
using UnityEngine;

namespace ZALVETIA.GamersNetwork
{
    public class GamersNetwork_LogInButton : CSButton<GamersNetwork>
    {
        protected override void OnClicked()
        {
            Source.Initialize();
        }
    }
    public class GamersNetwork_LogOutButton : CSButton<GamersNetwork>
    {
        protected override void OnClicked()
        {
            Source.DeInitialize();
        }
    }
    public class GamersNetwork_ShowAchievementsButton : CSButton
    {

        protected override void OnClicked()
        {
            GamersNetwork.ShowAchievements();
        }
    }
    public class GamersNetwork_ShowLeaderboardButton : CSButton
    {
        /// <summary>
        /// Passed to ShowLeaderboard unchanged, including the empty default.
        /// </summary>
        [SerializeField, Tooltip("If empty: Default leaderboards gets shown based on implementation")]
        private string leaderboardId = "";
        protected override void OnClicked()
        {
            GamersNetwork.ShowLeaderboard(leaderboardId);
        }
    }
}
