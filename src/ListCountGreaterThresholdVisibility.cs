/*
 * Shows the object only while the injected list creator holds more instances than threshold,
 * rechecked on each service change.
 */
using ZALVETIA.Essentials;
using UnityEngine;

public class ListCountGreaterThresholdVisibility : Visibility<IListCreator>
{
  [SerializeField]
  private int threshold;

  protected override void OnServiceChanged()
  {
    base.OnServiceChanged();
    SetVisible(Source.InstanceCount > threshold);
  }
}
