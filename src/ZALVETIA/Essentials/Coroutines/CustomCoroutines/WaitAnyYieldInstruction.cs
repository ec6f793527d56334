/*
 * Waits on several IYield values and finishes as soon as any one of them finishes, copying that
 * one's state and exposing it as First.
 */
using System;
using System.Collections.Generic;

namespace ZALVETIA.Essentials.Coroutines.CustomCoroutines
{
    /// <summary>
    /// A CoroutineEx that is done when one of the given CoroutineEx is done (or error)
    /// </summary>
    public class WaitAnyYieldInstruction : IYield
    {
        public IYield First { get; private set; }

        public YieldState State { get; private set; }

        /// <summary>
        /// Starts with an empty handler so Complete can invoke it without a null check.
        /// </summary>
        public event Action<IYield> StateChanged = delegate { };

        private readonly List<IYield> _yields = new List<IYield>();

        public bool HasCompleted { get; private set; }

        public void Add(IYield @yield)
        {
            if (this.IsFinished())
                return;
            // An already finished yield completes this one at once, and every later Add is then
            // ignored.
            if (@yield.IsFinished())
            {
                Complete(@yield);
                return;
            }

            @yield.StateChanged += Check;
            _yields.Add(@yield);
        }

        private void Complete(IYield @yield)
        {
            this.First = @yield;
            this.HasCompleted = true;

            // Every other yield is unsubscribed so it no longer calls back.
            for (int i = 0; i < _yields.Count; i++)
            {
                _yields[i].StateChanged -= Check;
            }
            _yields.Clear();

            this.State = @yield.State;
            this.StateChanged(this);
        }

        private void Check(IYield @yield)
        {
            if (!@yield.IsFinished())
                return;
            @yield.StateChanged -= Check;
            // Remove succeeds only for a yield still tracked, so a late notification after
            // Complete cleared the list cannot complete twice.
            if (_yields.Remove(@yield))
            {
                Complete(@yield);
            }
        }

        public WaitAnyYieldInstruction()
        {

        }

        public WaitAnyYieldInstruction(params IYield[] yields)
        {
            foreach (var y in yields)
            {
                Add(y);
            }
        }
    }
}
