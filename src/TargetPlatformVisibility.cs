/*
 * Shows the object only when the platform mapped from Application.platform is listed in visibleOn,
 * rechecked on each service change. An empty list keeps it hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetPlatformVisibility : ZALVETIA.Essentials.Visibility
{
  public List<ZALVETIA.Essentials.PlatformHelper.Platform> visibleOn = new List<ZALVETIA.Essentials.PlatformHelper.Platform>();

  protected override void OnServiceChanged()
  {
    base.OnServiceChanged();
    SetVisible(visibleOn.Contains(ZALVETIA.Essentials.PlatformHelper.GetPlatform(Application.platform)));
  }
}
