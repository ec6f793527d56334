/*
 * Closes RootBinding over FinishAreaIdentifier so it can be added as a component.
 */
using UnityEngine;

public class FinishAreaIdentifierRootBinding : ZALVETIA.Essentials.RootBinding<AFinishCriteria_Area.FinishAreaIdentifier>
{

}
