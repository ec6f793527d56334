/*
 * In OnServiceChanged, sets itself visible only when the zombie entity counter's Count is above
 * zero.
 */
using UnityEngine;
using GALDAVIA.Entities;
using GALDAVIA.Entities.Humanoid;

public class HasZombiesInLevelVisibility : ZALVETIA.Essentials.Visibility<PhysicsEntitiesCounter<PhysicsEntity_AI_Zombie>>
{
    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        SetVisible(Source.Count > 0);
    }
}
