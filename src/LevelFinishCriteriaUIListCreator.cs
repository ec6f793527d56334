/*
 * Builds a UI list with one objective prefab instance per finish criterion of the injected level
 * finish handler, binding each instance to its criterion through the prefab's root binding.
 */
using ZALVETIA.Essentials;
using System.Collections;
using UnityEngine;

public class LevelFinishCriteriaUIListCreator : InitializationBehaviour
{
   /// <summary>
   /// Uses this object's own transform when no parent is assigned.
   /// </summary>
   Transform InstantiationParent { get => _instantiationParent != null ? _instantiationParent : transform; }
   [SerializeField] private GameObject objectivePrefab;
   [SerializeField] private Transform _instantiationParent = null;
   [Injected] LevelFinishHandler finishHandler;
   protected override IEnumerable AwakeEx()
   {
      yield return WaitAll
         (
            base.AwakeEx(),
            GetService(out finishHandler)
         );
   }

   protected override void OnServiceChanged()
   {
      base.OnServiceChanged();
      // Clears earlier entries so that a repeated service change leaves no duplicates.
      InstantiationParent.DestroyChildren();

      using (Initializer.Lock())
      {
         foreach (ILevelFinishCriteria criteria in finishHandler.FinishCriterias)
         {
            objectivePrefab.Instantiate(InstantiationParent).GetComponent<RootBinding<ILevelFinishCriteria>>().SetImmediate(criteria);
         }
      }
   }
}
