using ZALVETIA.Essentials;

namespace GALDAVIA.Levels
{
    /// <summary>
    /// The player's statistics over all levels played; kept by StatisticsProfile.
    /// </summary>
    public class StatisticsManager : InitializationBehaviour
    {
        private int totalEnemyKills;

        public int TotalEnemyKills
        {
            get { return totalEnemyKills; }
            set
            {
                if (totalEnemyKills == value)
                    return;
                totalEnemyKills = value;
                SetChanged();
            }
        }
    }
}
