/*
 * A manually completed wait: it finishes when SetDone is called, and Done is a shared instance
 * that is finished from the start.
 */
using System;

namespace ZALVETIA.Essentials.Coroutines.CustomCoroutines
{
    public class Yield : IYield
    {
        public static readonly IYield Done;

        static Yield()
        {
            var done = new Yield();
            done.SetDone();
            Done = done;
        }

        public YieldState State { get; private set; }

        public event Action<IYield> StateChanged;

        public void SetDone()
        {
            // Repeated calls do nothing and raise no second event.
            if (this.IsFinished())
                return;
            this.State = YieldState.Done;
            var eStateChanged = this.StateChanged;
            if (eStateChanged != null)
                eStateChanged(this);
        }
    }
}
