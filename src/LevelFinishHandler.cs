using System.Collections;
using System.Collections.Generic;
using ZALVETIA.Essentials;

/// <summary>
/// The finish criteria of the loaded level; criteria register while they are enabled.
/// </summary>
public class LevelFinishHandler : InitializationBehaviour
{
    private readonly List<ILevelFinishCriteria> finishCriterias = new List<ILevelFinishCriteria>();

    public IEnumerable FinishCriterias => finishCriterias;

    public void Register(ILevelFinishCriteria criteria)
    {
        finishCriterias.Add(criteria);
        SetChanged();
    }

    public void Unregister(ILevelFinishCriteria criteria)
    {
        finishCriterias.Remove(criteria);
        SetChanged();
    }
}
