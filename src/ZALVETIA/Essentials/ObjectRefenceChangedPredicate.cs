/*
 * Polls an object selector on a UI Toolkit element's scheduler and calls back whenever the
 * returned reference differs from the last one. Cancel ends the polling.
 */
using System;
using UnityEngine.UIElements;

namespace ZALVETIA.Essentials
{
  public class ObjectRefenceChangedPredicate<T> where T : class
  {
    public ObjectRefenceChangedPredicate(VisualElement scheduleElement, Func<T> objectSelector, Action<T> referenceChangedCallback, int pollIntervalMs = 100)
    {
      this.referenceChangedCallback = referenceChangedCallback;
      this.objectSelector = objectSelector;

      initialized = true;
      scheduleItem = scheduleElement.schedule.Execute(Check);
      scheduleItem.Every(pollIntervalMs);
      scheduleItem.Until(() => !initialized);
    }

    private bool initialized;
    private bool initialChecked;
    private event Func<T> objectSelector;
    private event Action<T> referenceChangedCallback;
    T lastObjectReference;
    IVisualElementScheduledItem scheduleItem;

    public void Check()
    {
      if(!initialized)
        return;

      T nextReference = objectSelector();
      // Because T is constrained to class, == compares references. initialChecked forces the first
      // Check to call back even when the selector returns null, which matches the initial
      // lastObjectReference.
      if(nextReference == lastObjectReference && initialChecked)
        return;

      initialChecked = true;
      lastObjectReference = nextReference;
      referenceChangedCallback(nextReference);
    }

    public void Cancel()
    {
      initialized = false;
    }
  }
}
