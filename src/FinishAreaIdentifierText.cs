/*
 * Shows the bound finish-area identifier through ToString, or an empty string while the binding is
 * not bound.
 */
using UnityEngine;
using ZALVETIA.Essentials;

public class FinishAreaIdentifierText : UIText<IBinding<AFinishCriteria_Area.FinishAreaIdentifier>>
{
    protected override string GetText()
    {
        if(!Source.IsBound)
        {
            return "";
        }
        return Source.Data.ToString();
    }
}
