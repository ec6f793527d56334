/*
 * On click, copies Source's data into the root binding Source2, unless Source is unbound and
 * allowSetToDefault is off.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZALVETIA.Essentials
{
  public class SetBindingDataButton<T> : CSButton<IBinding<T>, RootBinding<T>>
  {
    [SerializeField, Tooltip("When false the click is ignored when Source2 would be set to null (when Source is not bound)")] 
    private bool allowSetToDefault;
    [SerializeField, Tooltip("When true Source2 will be set to default when the same Data is bound to Source and Source2 (this is not affected by \"allowSetToNull\")")]
    private bool unsetBySelf;

    protected override void OnClicked()
    {
      if (allowSetToDefault || Source.IsBound)
      {
        // With unsetBySelf, clicking when both bindings already hold equal data clears Source2;
        // for int, both 3 sets it to 0. Otherwise Source.Data is written.
        Source2.SetImmediate(unsetBySelf && EqualityComparer<T>.Default.Equals(Source.Data, Source2.Data) ? default(T) : Source.Data);
      }
    }
  }
}
