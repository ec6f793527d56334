// Stand-in for Rewired's ReInput: the input manager with its players, actions and controller events.
// Initialize creates the manager (a hidden scene object, as Rewired's Input Manager is one); its
// Update, run before the other behaviours, dispatches the registered input event delegates once a
// frame. The device is the stand-in's own: SetInput presses a button or moves an axis of an action.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        private static InputManager manager;

        public static bool isReady => manager != null;

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;

        public static PlayerHelper players { get; } = new PlayerHelper();

        public static MappingHelper mapping { get; } = new MappingHelper();

        /// <summary>
        /// Creates the input manager: the actions (ids in the given order), the System player and
        /// playerCount players, each holding one enabled map per category that maps every action.
        /// </summary>
        public static void Initialize(int playerCount, string[] actionNames, params string[] mapCategories)
        {
            if (manager != null)
                UnityEngine.Object.DestroyImmediate(manager.gameObject);
            mapping.actions.AddRange(actionNames.Select((n, i) => new InputAction(i, n)));
            for (var id = 0; id < playerCount; id++)
                players.Players.Add(new Player(id, mapCategories, mapping.actions));
            players.AllPlayers.AddRange(players.Players);
            players.AllPlayers.Add(new Player(-1, mapCategories, mapping.actions));
            var go = new GameObject("Rewired Input Manager");
            go.hideFlags = HideFlags.HideAndDontSave;
            manager = go.AddComponent<InputManager>();
        }

        /// <summary>
        /// The device: sets the value of an action's button (1 held, 0 released) or axis for a
        /// player; the change is dispatched in the next frame's Update.
        /// </summary>
        public static void SetInput(string actionName, float value, int playerId = 0)
        {
            players.GetPlayer(playerId).rawValues[mapping.actions.First(a => a.name == actionName).id] = value;
        }

        public static void ConnectController(ControllerType type, int id)
        {
            ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(type, id));
        }

        private static void Clear()
        {
            manager = null;
            players.Players.Clear();
            players.AllPlayers.Clear();
            mapping.actions.Clear();
            ControllerConnectedEvent = null;
        }

        public sealed class PlayerHelper
        {
            public IList<Player> Players { get; } = new List<Player>();

            public List<Player> AllPlayers { get; } = new List<Player>();

            public int playerCount => Players.Count;

            public Player GetPlayer(int id) => AllPlayers.FirstOrDefault(p => p.id == id);
        }

        public sealed class MappingHelper
        {
            internal readonly List<InputAction> actions = new List<InputAction>();

            public InputAction GetAction(int actionId) => actions.FirstOrDefault(a => a.id == actionId);
        }

        [DefaultExecutionOrder(-32000)]
        private sealed class InputManager : MonoBehaviour
        {
            private void Update()
            {
                foreach (var player in players.AllPlayers.ToArray())
                    player.Dispatch(mapping.actions);
            }

            private void OnDestroy()
            {
                if (manager == this)
                    Clear();
            }
        }
    }
}
