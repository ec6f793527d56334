using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZALVETIA.Essentials;

/// <summary>
/// Finish criterion of an area (a trigger collider) that given entities have to reach; the area is
/// named by its identifier. Achieved when all of them are in the area; an entity that is no longer
/// active outside the area has failed it, and the criterion is then impossible.
/// </summary>
public abstract class AFinishCriteria_Area : InitializationBehaviour, ILevelFinishCriteriaWithCount, ILevelFinishCritariaWithSpecificEntities
{
    #region nested types

    public enum FinishAreaIdentifier
    {
        None,
        A,
        B,
        C,
        D
    }

    #endregion

    #region serialized fields

    [SerializeField]
    private FinishAreaIdentifier identifier = FinishAreaIdentifier.A;

    #endregion

    #region private fields

    [Injected]
    private LevelFinishHandler finishHandler;

    private readonly List<IPhysicsEntity> entitiesInArea = new List<IPhysicsEntity>();

    #endregion

    #region properties

    public FinishAreaIdentifier Identifier => identifier;

    /// <summary>
    /// The entities that have to reach the area.
    /// </summary>
    protected abstract IEnumerable<IPhysicsEntity> RequiredEntities { get; }

    public int AllCount => RequiredEntities.Count();

    public bool Achieved => RequiredEntities.All(EntityAchieved);

    public bool Impossible => RequiredEntities.Any(EntityFailed);

    #endregion

    #region protected methods

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out finishHandler, null, false, true, false));
    }

    protected override void OnEnableEx()
    {
        base.OnEnableEx();
        finishHandler.Register(this);
    }

    protected override void OnDisableEx()
    {
        finishHandler.Unregister(this);
        base.OnDisableEx();
    }

    #endregion

    #region public methods

    public bool EntityAchieved(IPhysicsEntity entity) => entitiesInArea.Contains(entity);

    public bool EntityFailed(IPhysicsEntity entity) => !entity.Active && !entitiesInArea.Contains(entity);

    #endregion

    #region unity methods

    private void OnTriggerEnter2D(Collider2D other)
    {
        var entity = other.GetComponentInParent<IPhysicsEntity>();
        if (entity == null || entitiesInArea.Contains(entity))
        {
            return;
        }
        entitiesInArea.Add(entity);
        SetChanged();
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (entitiesInArea.Remove(other.GetComponentInParent<IPhysicsEntity>()))
        {
            SetChanged();
        }
    }

    #endregion
}
