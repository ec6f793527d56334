/*
 * Maps a bound physics entity to the sprite binding on the same GameObject. It returns null when
 * the source is unbound, when the entity is not a Component, or when no such binding exists.
 */
using UnityEngine;
using ZALVETIA.Essentials;

public class IPhysicsEntityToSpriteBindingBinding : BindingToBinding<IPhysicsEntity, IBinding<Sprite>>
{
    protected override IBinding<Sprite> GetData(IPhysicsEntity source)
    {
        if (!Source.IsBound)
        {
            return null;
        }
        var entity = source as Component;
        if (entity is null)
        {
            return null;
        }

        return entity.GetComponent<IBinding<Sprite>>();
    }
}
