/*
 * Saves and restores the level progress as one profile block and raises a static event when the
 * highest succeeded level changes. AwakeEx fetches the LevelsManager service, and every override
 * below reads or writes progress through it. OnServiceChanged compares the manager's highest
 * succeeded level with a cached copy. Serialize and Deserialize share one field order. Creating,
 * clearing and loading all go through SetProgress, which also refreshes the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZALVETIA.Essentials;
using ZALVETIA.GameSDK.Profiles;

namespace GALDAVIA.Levels
{
    /// <summary>
    /// Profile section of the levels progress: stores LevelsManager's level results and unlocked
    /// packages, puts them back on load and tells when the highest succeeded level rose.
    /// </summary>
    public class LevelsProfile : AProfileDataHandler
    {
        public static event Action HighestSucceededLevelChanged;

        [Injected]
        private LevelsManager levelsManager;

        /// <summary>
        /// Cached copy of the manager's highest succeeded level. For example, if the cache holds 3
        /// and the manager now reports 4, the cache becomes 4 and the event fires.
        /// </summary>
        private int highestSucceededLevel;

        public override string ProfileDataHandlerId
        {
            // This id keys the saved block; changing it leaves existing saves under the old id unread.
            get { return "Levels"; }
        }

        protected override IEnumerable AwakeEx()
        {
            // levelsManager stays null until this wait completes.
            yield return WaitAll(base.AwakeEx(), GetService(out levelsManager));
        }

        protected override void OnServiceChanged()
        {
            base.OnServiceChanged();
            if (levelsManager.HighestSucceededLevel == highestSucceededLevel)
            {
                // Another change of the progress (a better result, a package unlocked) is stored too.
                SetChanged();
                return;
            }
            // Any difference, up or down, updates the cache and raises the event.
            highestSucceededLevel = levelsManager.HighestSucceededLevel;
            SetChanged();
            HighestSucceededLevelChanged?.Invoke();
        }

        public override void CreateInitialProfile()
        {
            // Empty lists leave only package 1 unlocked, because LevelsManager.GetPackageState
            // treats package 1 as unlocked regardless of the list.
            SetProgress(new List<LevelsManager.LevelResult>(), new List<int>());
        }

        public override void ClearData()
        {
            SetProgress(new List<LevelsManager.LevelResult>(), new List<int>());
        }

        public override byte[] Serialize()
        {
            var us = new UnitySerializer();
            // Layout: the result count, then for each result its level number, resources, badge
            // and kills, then the package count and each package. Deserialize must read the same
            // order.
            UnitySerializer.Serialize(us, levelsManager.Results.Count);
            foreach (var result in levelsManager.Results)
            {
                UnitySerializer.Serialize(us, result.levelNumber);
                // resources is a long, stored as a double and cast back to long on load.
                UnitySerializer.Serialize(us, (double)result.resources);
                UnitySerializer.Serialize(us, result.badge);
                UnitySerializer.Serialize(us, result.uniqueKills);
            }
            UnitySerializer.Serialize(us, levelsManager.UnlockedPackages.Count);
            foreach (var package in levelsManager.UnlockedPackages)
            {
                UnitySerializer.Serialize(us, package);
            }
            return us.ByteArray;
        }

        public override void Deserialize(byte[] data)
        {
            var us = new UnitySerializer(data);
            var results = new List<LevelsManager.LevelResult>();
            // Counts down from the stored count, so a count of 0 reads no results.
            for (int i = UnitySerializer.DeserializeInt(us); i > 0; i--)
            {
                results.Add(new LevelsManager.LevelResult
                {
                    levelNumber = UnitySerializer.DeserializeInt(us),
                    resources = (long)UnitySerializer.DeserializeDouble(us),
                    badge = UnitySerializer.DeserializeBool(us),
                    uniqueKills = UnitySerializer.DeserializeInt(us)
                });
            }
            var packages = new List<int>();
            for (int i = UnitySerializer.DeserializeInt(us); i > 0; i--)
            {
                packages.Add(UnitySerializer.DeserializeInt(us));
            }
            SetProgress(results, packages);
        }

        /// <summary>
        /// A loaded progress is no rise of the highest level.
        /// </summary>
        private void SetProgress(List<LevelsManager.LevelResult> results, List<int> packages)
        {
            levelsManager.SetProgress(results, packages);
            // Cached after the manager takes the progress, so the next OnServiceChanged compares
            // against the loaded value.
            highestSucceededLevel = levelsManager.HighestSucceededLevel;
        }
    }
}
