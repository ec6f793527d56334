/*
 * Base for components that store a piece of profile data as bytes under a string id; each
 * registers with ProfilesHandler while enabled, which calls its Deserialize, CreateInitialProfile,
 * ClearData and Serialize.
 */
using System.Collections;
using ZALVETIA.Essentials;

namespace ZALVETIA.GameSDK.Profiles
{
    public abstract class AProfileDataHandler : InitializationBehaviour
    {
        public abstract string ProfileDataHandlerId { get; }
        public abstract void CreateInitialProfile();
        public abstract void ClearData();
        public abstract byte[] Serialize();
        public abstract void Deserialize(byte[] data);

        protected override IEnumerable AwakeEx()
        {
            yield return WaitAll(base.AwakeEx(), WaitForService<ProfilesHandler>());
        }

        protected override void OnEnableEx()
        {
            base.OnEnableEx();
            ProfilesHandler.Register(this);
        }

        protected override void OnDisableEx()
        {
            base.OnDisableEx();
            ProfilesHandler.UnRegister(this);
        }
    }
}
