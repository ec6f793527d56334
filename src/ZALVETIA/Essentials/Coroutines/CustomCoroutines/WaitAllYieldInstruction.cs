/*
 * Combines several IYield waits into one that finishes when all of them are Done, or at once on
 * the first Error. It starts Done, since an empty set has nothing to wait for, and becomes
 * Yielding as pending yields are added. It listens to each one through Check and raises its own
 * StateChanged only when its state actually changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVETIA.Essentials.Coroutines.CustomCoroutines
{
    /// <summary>
    /// A CoroutineEx that is done when all other CoroutineEx are done (or error)
    /// </summary>
    public class WaitAllYieldInstruction : IYield
    {
        private readonly List<IYield> _yields;

        public YieldState State { get; private set; }

        public event Action<IYield> StateChanged;

        /// <summary>
        /// Null and already Done yields are ignored, and nothing is added after an Error. A yield
        /// already in Error turns this one to Error straight away. Adding a pending yield after
        /// this one reached Done sets it back to Yielding without raising StateChanged.
        /// </summary>
        public void Add(IYield @yield)
        {
            if (@yield == null)
                return;
            if (State == YieldState.Error)
                return;
            if (@yield.State != YieldState.Done)
            {
                if (@yield.State == YieldState.Error)
                {
                    Check(@yield);
                    return;
                }

                State = YieldState.Yielding;
                _yields.Add(@yield);
                @yield.StateChanged += Check;
            }
        }

        private void Check(IYield @yield)
        {
            var previousState = State;
            switch (@yield.State)
            {
                case YieldState.Done:
                    @yield.StateChanged -= Check;
                    _yields.Remove(@yield);
                    // Example: with a and b pending, a finishing leaves one and nothing fires. b
                    // finishing then empties the list, flips the state to Done and raises the
                    // event.
                    if (_yields.Count == 0)
                        State = YieldState.Done;
                    break;

                case YieldState.Error:
                    for (int i = 0; i < _yields.Count; i++)
                    {
                        _yields[i].StateChanged -= Check;
                    }
                    _yields.Clear();
                    State = YieldState.Error;
                    break;
            }

            if (previousState != State)
            {
                var eStateChanged = this.StateChanged;
                if (eStateChanged != null)
                    eStateChanged(this);
            }
        }

        public WaitAllYieldInstruction()
            : this(2)
        {
        }

        public WaitAllYieldInstruction(int capacity)
        {
            State = YieldState.Done;
            _yields = new List<IYield>(capacity);
        }

        public WaitAllYieldInstruction(params IYield[] yields)
        {
            State = YieldState.Done;
            _yields = new List<IYield>(yields.Length);
            foreach (var y in yields)
            {
                Add(y);
            }
        }

        public static WaitAllYieldInstruction operator +(WaitAllYieldInstruction wait, IYield add)
        {
            wait.Add(add);
            return wait;
        }
    }
}
