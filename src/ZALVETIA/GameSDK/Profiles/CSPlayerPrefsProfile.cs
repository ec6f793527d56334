/*
 * A profile data handler with the id PlayerPrefs that only sets the static PlayerPrefsInitialized
 * flag when enabled; its data methods store and restore nothing.
 */
using ZALVETIA.Essentials;
using System.Collections;
using UnityEngine;

namespace ZALVETIA.GameSDK.Profiles
{
    public class CSPlayerPrefsProfile : AProfileDataHandler
    {
        public static bool PlayerPrefsInitialized { get; private set; }
        public override string ProfileDataHandlerId => "PlayerPrefs";

        /// <summary>
        /// Overrides the base Awake and OnEnable without calling them, so it neither waits for
        /// ProfilesHandler nor registers with it.
        /// </summary>
        protected override IEnumerable AwakeEx()
        {
            yield break;
        }

        protected override void OnEnableEx()
        {
            PlayerPrefsInitialized = true;
        }

        protected override void OnDisableEx()
        {

        }

        public override void ClearData()
        {
            
        }

        public override void CreateInitialProfile()
        {
            
        }

        public override void Deserialize(byte[] data)
        {
            
        }

        public override byte[] Serialize()
        {
            return null;
        }
    }
}
