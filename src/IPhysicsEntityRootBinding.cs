/*
 * Closes RootBinding over IPhysicsEntity so it can be added as a component.
 */
using UnityEngine;
using ZALVETIA.Essentials;

public class IPhysicsEntityRootBinding : RootBinding<IPhysicsEntity>
{

}
