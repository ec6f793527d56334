/*
 * Shows the object when the bound integer matches any selector in visibleOn. While the binding is
 * unbound, the invert flag is passed instead.
 */
using System.Collections.Generic;
using ZALVETIA.Essentials;
using System.Linq;
using UnityEngine;

public partial class IntBindingVisibility : Visibility<IBinding<int>>
{
    [SerializeField]
    private List<IntSelector> visibleOn = new List<IntSelector>();

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        if (!Source.IsBound)
        {
            SetVisible(invert);
            return;
        }

        // An empty list matches nothing, which gives false.
        var visible = visibleOn.Any(x => x.Match(Source.Data));

        SetVisible(visible);
    }
}
