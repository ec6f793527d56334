namespace GALDAVIA.Entities
{
    /// <summary>
    /// Counts of the registry's entities of one kind.
    /// </summary>
    public interface IPhysicsEntitiesCounter
    {
        int Count { get; }

        int ActiveCount { get; }
    }
}
