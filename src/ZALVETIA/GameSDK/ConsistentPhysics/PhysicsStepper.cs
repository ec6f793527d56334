using System.Collections.Generic;
using UnityEngine;

namespace ZALVETIA.GameSDK.ConsistentPhysics
{
    /// <summary>
    /// The deterministic fixed-step loop: at the simulation's start every service's
    /// InitializeSimulation, then each step BeforePhysics2D, one 2D physics step and
    /// UpdateConsistent, services in rising Order. While the simulation runs, only this loop steps
    /// the 2D physics.
    /// </summary>
    public static class PhysicsStepper
    {
        private static readonly List<IConsistentPhysicsService> services = new List<IConsistentPhysicsService>();

        /// <summary>
        /// Length of one step in seconds, the engine's fixed step.
        /// </summary>
        public static float DeltaTime => UnityEngine.Time.fixedDeltaTime;

        /// <summary>
        /// Simulation time: steps done times DeltaTime.
        /// </summary>
        public static float Time { get; private set; }

        /// <summary>
        /// Number of steps done since the simulation started.
        /// </summary>
        public static int Step { get; private set; }

        public static bool SimulationStarted { get; private set; }

        public static void RegisterConsistentService(IConsistentPhysicsService service)
        {
            if (services.Contains(service))
                return;

            // Inserted after every service of the same or a lower order, so equal orders keep
            // their registration order.
            int index = services.FindLastIndex(x => x.Order <= service.Order) + 1;
            services.Insert(index, service);
        }

        public static void UnRegisterConsistentService(IConsistentPhysicsService service)
        {
            services.Remove(service);
        }

        /// <summary>
        /// Resets time and step, takes over the 2D physics step and initializes every service.
        /// </summary>
        public static void StartSimulation()
        {
            Time = 0f;
            Step = 0;
            SimulationStarted = true;
            Physics2D.simulationMode = SimulationMode2D.Script;

            foreach (var service in services.ToArray())
                service.InitializeSimulation?.Invoke();
        }

        /// <summary>
        /// Hands the 2D physics step back to the engine.
        /// </summary>
        public static void StopSimulation()
        {
            SimulationStarted = false;
            Physics2D.simulationMode = SimulationMode2D.FixedUpdate;
        }

        /// <summary>
        /// One step; starts the simulation first if it has not started.
        /// </summary>
        public static void Simulate()
        {
            if (!SimulationStarted)
                StartSimulation();

            // A copy, so services may register or unregister while they are stepped.
            var stepped = services.ToArray();

            foreach (var service in stepped)
                service.BeforePhysics2D?.Invoke();

            Physics2D.Simulate(DeltaTime);

            foreach (var service in stepped)
                service.UpdateConsistent?.Invoke();

            Step++;
            Time = Step * DeltaTime;
        }
    }
}
