/// <summary>
/// An entity of the physics simulation, as the counters, bindings and level criteria see it.
/// </summary>
public interface IPhysicsEntity
{
    /// <summary>
    /// Takes part in the level (e.g. not yet removed or defeated).
    /// </summary>
    bool Active { get; }
}
