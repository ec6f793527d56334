/*
 * A wait that can be signalled many times: Fire reports Done to the current listeners, then
 * returns to Yielding.
 */
using System;

namespace ZALVETIA.Essentials.Coroutines.CustomCoroutines
{
    public class YieldAutoReset : IYield
    {
        public YieldAutoReset()
        {
            this.State = YieldState.Yielding;
        }

        public event Action<IYield> StateChanged;

        public YieldState State { get; private set; }

        public virtual void Fire()
        {
            var eHandler = this.StateChanged;
            if (eHandler != null)
            {
                // Done holds only while handlers run. finally restores Yielding even if a handler
                // throws, and with no listeners nothing changes.
                this.State = YieldState.Done;
                try
                {
                    eHandler(this);
                }
                finally
                {
                    this.State = YieldState.Yielding;
                }
            }
        }
    }
}
