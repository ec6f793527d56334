/*
 * Fills this transform with one option object for each waypoint action the selected decision slot
 * offers, plus a delete option where allowed. The selected slot comes from a named binding. On
 * each service change the list is rebuilt only when the slot id differs from the one shown.
 * Recreate asks DecisionHandler which actions the slot offers and whether it is required.
 */
using ZALVETIA.Essentials;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using static ZALVETIA.Essentials.Initializer;

public class SlotDecisionsListCreator : InitializationBehaviour
{

    [Serializable]
    public struct DecisionPrefabMappingContainer
    {
        public GALDAVIA.TacticalMode.AWaypointAction.WaypointActionType actionType;
        public GameObject prefab;
    }

    [SerializeField]
    List<DecisionPrefabMappingContainer> decisionActionPrefabsMapping = new List<DecisionPrefabMappingContainer>();

    [Injected]
    IBinding<GALDAVIA.TacticalMode.WaypointDecisionSlot> selectedSlotBinding;

    [SerializeField]
    string selectedSlotBindingName = null;

    [SerializeField]
    GameObject deleteSlotDecisionPrefab = null;

    [Injected]
    DecisionHandler decisionHandler;

    /// <summary>
    /// -1 means nothing has been shown yet; it is reset on disable so that re-enabling rebuilds the
    /// list.
    /// </summary>
    int shownSlotId = -1;

    Dictionary<GALDAVIA.TacticalMode.AWaypointAction.WaypointActionType, GameObject> prefabLookup;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(),
            GetService(out selectedSlotBinding, selectedSlotBindingName, false, true, true),
            GetService(out decisionHandler));
        // Built once services resolve; throws on duplicate action types.
        prefabLookup = decisionActionPrefabsMapping.ToDictionary(x => x.actionType, x => x.prefab);
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
        shownSlotId = -1;
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        // The list is rebuilt only when the selected slot id changes; changes inside the same slot
        // do not refresh it. No bound slot counts as id -2 (ids start at 0, -1 forces a rebuild),
        // so unbinding rebuilds once into an empty list.
        var selectedSlotId = selectedSlotBinding.IsBound ? selectedSlotBinding.Data.UniqueSlotId : -2;
        if (selectedSlotId != shownSlotId)
        {
            shownSlotId = selectedSlotId;
            Recreate();
        }
    }

    private void Recreate()
    {
        transform.DestroyChildrenImmediate();

        if (!selectedSlotBinding.IsBound)
        {
            return;
        }
        var availableActions = decisionHandler.GetSlotAvailableWaypointActions(selectedSlotBinding.Data);
        bool isRequiredSlot = decisionHandler.IsRequiredSlot(selectedSlotBinding.Data);
        using (Initializer.Lock())
        {
            for (int i = 0; i < availableActions.Count; i++)
            {
                var action = availableActions[i];
                // Throws if an offered action type has no mapped prefab.
                var prefab = prefabLookup[action.ActionType];
                var tag = action.ActionType.ToString();
                // Move options also carry their direction in the tag, so several Move options get
                // distinct tags.
                if (action.ActionType == GALDAVIA.TacticalMode.AWaypointAction.WaypointActionType.Move)
                {
                    tag += $"_{(action as GALDAVIA.TacticalMode.WaypointActionDirection).Direction}";
                }
                var obj = GameObjectHelper.Instantiate(prefab, transform, tag: tag);
                // Each option receives its action through the prefab's root binding.
                obj.GetComponent<RootBinding<GALDAVIA.TacticalMode.AWaypointAction>>().SetImmediate(action);
            }

            // Deleting is offered only for a saved decision on a slot that no pending visit
            // requires.
            if (!isRequiredSlot && selectedSlotBinding.Data.DecisionSaved)
            {
                GameObjectHelper.Instantiate(deleteSlotDecisionPrefab, transform);
            }
        }
    }
}
