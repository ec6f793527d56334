/*
 * Polls a boolean predicate on a UI Toolkit element's scheduler and calls back only when the
 * result changes. Cancel stops both the schedule and any further checks.
 */
using System;
using UnityEngine.UIElements;

namespace ZALVETIA.Essentials
{
  public class ConditionChangedPredicate
  {
    private bool initialized;
    private event Func<bool> predicate;
    private event Action<bool> conditionChangedCallback;
    bool lastValue;
    IVisualElementScheduledItem scheduleItem;

    public ConditionChangedPredicate(VisualElement scheduleElement, Func<bool> predicate, Action<bool> conditionChangedCallback, int pollIntervalMs = 100)
    {
      this.predicate = predicate;
      this.conditionChangedCallback = conditionChangedCallback;

      initialized = true;
      // Seeding with the opposite of the current result makes the first Check report the starting
      // value: predicate true gives lastValue false, so the callback fires with true.
      lastValue = !predicate();
      scheduleItem = scheduleElement.schedule.Execute(Check);
      scheduleItem.Every(pollIntervalMs);
      scheduleItem.Until(()=>!initialized);
    }

    public void Check()
    {
      if(!initialized)
        return;

      bool newValue = predicate();
      if(newValue == lastValue)
        return;
      
      lastValue = newValue;
      conditionChangedCallback(newValue);
    }

    public void Cancel()
    {
      initialized = false;
    }
  }
}
