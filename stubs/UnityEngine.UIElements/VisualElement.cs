// Stand-in for UnityEngine.UIElements scheduling (VisualElement.schedule): scheduled items are kept with their interval and end condition; no UI Toolkit panel runs them.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public interface IVisualElementScheduledItem
    {
        IVisualElementScheduledItem Every(long intervalMs);

        IVisualElementScheduledItem Until(Func<bool> stopCondition);
    }

    public interface IVisualElementScheduler
    {
        IVisualElementScheduledItem Execute(Action timerUpdateEvent);
    }

    public class VisualElement
    {
        public IVisualElementScheduler schedule { get; } = new Scheduler();

        private sealed class Scheduler : IVisualElementScheduler
        {
            private readonly List<Item> items = new List<Item>();

            /// <summary>
            /// Only stores the item; UI Toolkit would run timerUpdateEvent on panel updates, every
            /// IntervalMs, until StopCondition is true.
            /// </summary>
            public IVisualElementScheduledItem Execute(Action timerUpdateEvent)
            {
                var item = new Item { Action = timerUpdateEvent };
                items.Add(item);
                return item;
            }
        }

        private sealed class Item : IVisualElementScheduledItem
        {
            public Action Action;
            public long IntervalMs;
            public Func<bool> StopCondition;

            public IVisualElementScheduledItem Every(long intervalMs)
            {
                IntervalMs = intervalMs;
                return this;
            }

            public IVisualElementScheduledItem Until(Func<bool> stopCondition)
            {
                StopCondition = stopCondition;
                return this;
            }
        }
    }
}
