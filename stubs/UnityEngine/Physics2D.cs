// Stand-in for UnityEngine.Physics2D: the gravity, the ignored collider pairs (kept, no contacts are
// made) and the automatic step after each FixedUpdate pass (EngineHost.FixedStep), which moves the
// simulated bodies of active objects (see Rigidbody2D.Step); skipped while simulationMode is Script
// (see Physics2D.Simulation.cs).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Physics2D
    {
        private static bool hooked;
        private static readonly HashSet<(Collider2D, Collider2D)> ignoredPairs = new HashSet<(Collider2D, Collider2D)>();

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore)
                ignoredPairs.Add((collider1, collider2));
            else
                ignoredPairs.RemoveWhere(p => p == (collider1, collider2) || p == (collider2, collider1));
        }

        internal static void HookFixedStep()
        {
            if (hooked)
                return;
            hooked = true;
            EngineHost.FixedStep += () =>
            {
                if (simulationMode == SimulationMode2D.FixedUpdate)
                    Step(Time.fixedDeltaTime);
            };
        }

        private static void Step(float step)
        {
            foreach (var body in GameObject.All.Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Rigidbody2D>()).ToArray())
                body.Step(step);
        }
    }
}
