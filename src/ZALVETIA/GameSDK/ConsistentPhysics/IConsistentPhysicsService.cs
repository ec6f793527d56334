using System;

namespace ZALVETIA.GameSDK.ConsistentPhysics
{
    /// <summary>
    /// A service stepped by PhysicsStepper; a null action means that phase is skipped.
    /// </summary>
    public interface IConsistentPhysicsService
    {
        /// <summary>
        /// Services run in rising order in every phase.
        /// </summary>
        int Order { get; }

        /// <summary>
        /// Runs once when the simulation starts.
        /// </summary>
        Action InitializeSimulation { get; }

        /// <summary>
        /// Runs each step before the 2D physics step.
        /// </summary>
        Action BeforePhysics2D { get; }

        /// <summary>
        /// Runs each step after the 2D physics step.
        /// </summary>
        Action UpdateConsistent { get; }
    }
}
