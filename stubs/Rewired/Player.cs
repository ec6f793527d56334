// Stand-in for Rewired.Player: the input event delegates of one player and its controller maps. An
// action counts only through an enabled element of an enabled map; otherwise it reads 0.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public class Player
    {
        private sealed class Registration
        {
            public Action<InputActionEventData> callback;
            public UpdateLoopType updateLoop;
            public InputActionEventType eventType;
            public string actionName;
        }

        private readonly List<Registration> registrations = new List<Registration>();
        internal readonly Dictionary<int, float> rawValues = new Dictionary<int, float>();
        private readonly Dictionary<int, float> lastValues = new Dictionary<int, float>();

        internal Player(int id, IEnumerable<string> mapCategories, IEnumerable<InputAction> actions)
        {
            this.id = id;
            controllers = new ControllerHelper(mapCategories.Select(c => new ControllerMap(c, actions.Select(a => new ActionElementMap(a.id)))));
        }

        /// <summary>
        /// In this stub id is internal, while Rewired's Player exposes its id publicly.
        /// </summary>
        internal int id { get; }

        public ControllerHelper controllers { get; }

        /// <summary>
        /// Listens to one action (or to every action when actionName is null).
        /// </summary>
        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType, string actionName = null)
        {
            registrations.Add(new Registration { callback = callback, updateLoop = updateLoop, eventType = eventType, actionName = actionName });
        }

        public void RemoveInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType, string actionName)
        {
            registrations.RemoveAll(r => r.callback == callback && r.updateLoop == updateLoop && r.eventType == eventType && r.actionName == actionName);
        }

        /// <summary>
        /// Removes the delegate's registrations of that event type, for any action.
        /// </summary>
        public void RemoveInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType)
        {
            registrations.RemoveAll(r => r.callback == callback && r.updateLoop == updateLoop && r.eventType == eventType);
        }

        /// <summary>
        /// Removes the delegate's registrations of that action, for any event type.
        /// </summary>
        public void RemoveInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, string actionName)
        {
            registrations.RemoveAll(r => r.callback == callback && r.updateLoop == updateLoop && r.actionName == actionName);
        }

        /// <summary>
        /// Once a frame: reads each action through the enabled maps and calls the delegates whose
        /// event happened (a delegate removed meanwhile is skipped).
        /// </summary>
        internal void Dispatch(IEnumerable<InputAction> actions)
        {
            foreach (var action in actions.ToArray())
            {
                rawValues.TryGetValue(action.id, out var raw);
                lastValues.TryGetValue(action.id, out var last);
                var value = controllers.maps.IsMapped(action.id) ? raw : 0f;
                lastValues[action.id] = value;
                foreach (var r in registrations.ToArray())
                {
                    if ((r.actionName == null || r.actionName == action.name) && Happened(r.eventType, value, last) && registrations.Contains(r))
                        r.callback(new InputActionEventData(action.name, value));
                }
            }
        }

        private static bool Happened(InputActionEventType eventType, float value, float last)
        {
            switch (eventType)
            {
                case InputActionEventType.ButtonJustPressed:
                    return value != 0f && last == 0f;
                case InputActionEventType.ButtonPressed:
                    return value != 0f;
                case InputActionEventType.AxisActiveOrJustInactive:
                    return value != 0f || last != 0f;
                default:
                    return false;
            }
        }

        public sealed class ControllerHelper
        {
            internal ControllerHelper(IEnumerable<ControllerMap> maps) => this.maps = new MapHelper(maps);

            public MapHelper maps { get; }

            public sealed class MapHelper
            {
                private readonly List<ControllerMap> allMaps;

                internal MapHelper(IEnumerable<ControllerMap> maps) => allMaps = maps.ToList();

                public ControllerMapLayoutManager layoutManager { get; } = new ControllerMapLayoutManager();

                public IEnumerable<ControllerMap> GetAllMaps() => allMaps;

                public void SetAllMapsEnabled(bool state) => allMaps.ForEach(m => m.enabled = state);

                public void SetMapsEnabled(bool state, string categoryName)
                {
                    foreach (var map in allMaps.Where(m => m.categoryName == categoryName))
                        map.enabled = state;
                }

                internal bool IsMapped(int actionId) => allMaps.Any(m => m.enabled && m.AllMaps.Any(e => e.enabled && e.actionId == actionId));
            }
        }
    }
}
