using System.Collections;
using ZALVETIA.Essentials.Coroutines.CustomCoroutines;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// What the Initializer needs of a behaviour with a staged start-up: its AwakeEx runs as a
    /// coroutine while the behaviour is disabled; the yield state tells waiters when it is done.
    /// </summary>
    public interface IInitializingBehaviour : IYield
    {
        CoroutineEx CoroutineAwakeEx { get; set; }

        bool IsEnabled { get; set; }

        /// <summary>
        /// True between OnEnableEx and OnDisableEx.
        /// </summary>
        bool IsEnabledInHierarchy { get; }

        void SetState(YieldState state, bool sendStateYield = true);

        void SendStateYield();

        IEnumerable AwakeEx();

        void OnEnableEx();

        void OnDisableEx();
    }
}
