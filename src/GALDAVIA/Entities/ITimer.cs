namespace GALDAVIA.Entities
{
    /// <summary>
    /// A timer on simulation time that TimerHandler triggers once its end has passed.
    /// </summary>
    public interface ITimer
    {
        bool HasTriggered { get; }

        /// <summary>
        /// Simulation time (PhysicsStepper.Time) at which it triggers.
        /// </summary>
        float EndTime { get; }

        void Trigger();
    }
}
