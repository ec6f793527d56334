// Stand-in for Facepunch.Steamworks' SteamUserStats, achievements and leaderboards: with no Steam
// client, no stats arrive (handlers are not kept), there are no achievements and no leaderboard is found.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Steamworks.Data;

namespace Steamworks
{
    public static class SteamUserStats
    {
        public static event Action<SteamId, Result> OnUserStatsReceived { add { } remove { } }

        public static IEnumerable<Achievement> Achievements => Array.Empty<Achievement>();

        public static bool RequestCurrentStats() => false;

        public static bool IndicateAchievementProgress(string achName, int curProg, int maxProg) => false;

        public static bool StoreStats() => false;

        public static bool ResetAll(bool includeAchievements) => false;

        public static Task<Leaderboard?> FindLeaderboardAsync(string name) => Task.FromResult<Leaderboard?>(null);
    }
}

namespace Steamworks.Data
{
    public struct Achievement
    {
        public string Identifier { get; internal set; }

        public bool State { get; internal set; }

        /// <summary>
        /// This stub returns false and leaves State unchanged, unlike Facepunch.Steamworks, which
        /// unlocks the achievement and, with apply, stores the stats.
        /// </summary>
        public bool Trigger(bool apply = true) => false;

        public bool Clear() => false;
    }

    public struct LeaderboardUpdate
    {
        public int Score;
    }

    public struct Leaderboard
    {
        public Task<LeaderboardUpdate?> SubmitScoreAsync(int score, int[] details = null) => Task.FromResult<LeaderboardUpdate?>(null);
    }
}
