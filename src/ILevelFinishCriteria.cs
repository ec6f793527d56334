using ZALVETIA.Essentials;

/// <summary>
/// One condition of finishing a level; it tells its changes to its listeners (the objectives HUD).
/// </summary>
public interface ILevelFinishCriteria : IDependencyObject
{
    bool Achieved { get; }

    /// <summary>
    /// Can no longer be achieved in this run.
    /// </summary>
    bool Impossible { get; }
}

/// <summary>
/// A criterion over a number of things (e.g. entities that have to reach an area).
/// </summary>
public interface ILevelFinishCriteriaWithCount : ILevelFinishCriteria
{
    int AllCount { get; }
}

/// <summary>
/// A criterion over given entities, each of which achieves or fails it.
/// </summary>
public interface ILevelFinishCritariaWithSpecificEntities : ILevelFinishCriteria
{
    bool EntityAchieved(IPhysicsEntity entity);

    bool EntityFailed(IPhysicsEntity entity);
}
