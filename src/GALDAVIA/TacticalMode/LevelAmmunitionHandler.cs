using System;
using System.Collections.Generic;
using System.Linq;
using ZALVETIA.Essentials;
using ZALVETIA.Snapshots;
using UnityEngine;

namespace GALDAVIA.TacticalMode
{
    /// <summary>
    /// The ammunition the level provides for the action types that use it; other action types need
    /// none.
    /// </summary>
    public class LevelAmmunitionHandler : SingletonInitializationBehaviour<LevelAmmunitionHandler>, ISnapshotComponent
    {
        [Serializable]
        public class AmmunitionContainer
        {
            public AWaypointAction.WaypointActionType actionType;
            public int amount;
        }

        [SerializeField]
        private List<AmmunitionContainer> levelAmmunition = new List<AmmunitionContainer>();

        /// <summary>
        /// The amounts left, in list order, so a restored snapshot gives back what was used since.
        /// </summary>
        [ComponentSnapshot]
        private List<int> AmountsLeft
        {
            get => levelAmmunition.Select(x => x.amount).ToList();
            set
            {
                for (int i = 0; i < levelAmmunition.Count; i++)
                    levelAmmunition[i].amount = value[i];
            }
        }

        /// <summary>
        /// True for an action type that uses no ammunition, or while the level has some left for it.
        /// </summary>
        public bool AmmunitionInLevel(AWaypointAction.WaypointActionType actionType)
        {
            var ammunition = levelAmmunition.Find(x => x.actionType == actionType);
            return ammunition == null || ammunition.amount > 0;
        }

        public void UseAmmunition(AWaypointAction.WaypointActionType actionType)
        {
            levelAmmunition.Find(x => x.actionType == actionType).amount--;
            SetChanged();
        }

        public void BeforeSnapshot()
        {
        }
    }
}
