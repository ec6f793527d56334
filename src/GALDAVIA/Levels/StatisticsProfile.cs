/*
 * Keeps the enemy kill count in the player's profile: Serialize writes the manager's count and
 * Deserialize puts a stored one back. A cached copy lets OnServiceChanged tell a real change from
 * a repeat notification. AwakeEx has to fetch the manager before the other methods run, since they
 * use it.
 */
using System;
using System.Collections;
using ZALVETIA.Essentials;
using ZALVETIA.GameSDK.Profiles;

namespace GALDAVIA.Levels
{
    /// <summary>
    /// Profile section of the statistics: stores StatisticsManager's kills, puts them back on load and
    /// tells when they changed.
    /// </summary>
    public class StatisticsProfile : AProfileDataHandler
    {
        public static event Action KillsChanged;

        [Injected]
        private StatisticsManager statisticsManager;

        private int totalEnemyKills;

        public override string ProfileDataHandlerId
        {
            get { return "Statistics"; }
        }

        protected override IEnumerable AwakeEx()
        {
            yield return WaitAll(base.AwakeEx(), GetService(out statisticsManager));
        }

        protected override void OnServiceChanged()
        {
            base.OnServiceChanged();
            // Equal counts leave the profile and its listeners untouched. For example, after
            // SetKills stored 5 in both, nothing happens.
            if (statisticsManager.TotalEnemyKills == totalEnemyKills)
            {
                return;
            }
            // The cache is updated before SetChanged and KillsChanged, so anything they trigger
            // sees the new count.
            totalEnemyKills = statisticsManager.TotalEnemyKills;
            SetChanged();
            KillsChanged?.Invoke();
        }

        public override void CreateInitialProfile()
        {
            SetKills(0);
        }

        public override void ClearData()
        {
            SetKills(0);
        }

        public override byte[] Serialize()
        {
            var us = new UnitySerializer();
            UnitySerializer.Serialize(us, statisticsManager.TotalEnemyKills);
            return us.ByteArray;
        }

        public override void Deserialize(byte[] data)
        {
            SetKills(UnitySerializer.DeserializeInt(new UnitySerializer(data)));
        }

        /// <summary>
        /// Loaded kills are no new kills.
        /// </summary>
        private void SetKills(int kills)
        {
            // The cache is set before the manager. A later OnServiceChanged then finds both equal,
            // so no KillsChanged is raised.
            totalEnemyKills = kills;
            statisticsManager.TotalEnemyKills = kills;
        }
    }
}
