/*
 * Keeps a row of decision slots for each character and waypoint, recording which waypoint action
 * the character performs on each visit, and drives those decisions through the consistent physics
 * loop. Other code registers a pending visit with AddOutstandingDecision. Each consistent update
 * re-checks the next unhandled slot of every pending visit, auto-fills it where it can, publishes
 * why unset slots are unset and sets the tactic mode layer state if any remain unset. Before 2D
 * physics, HandleOutstandingDecisions performs each saved action, marks its slot handled and
 * empties the pending list. Regular slots are written by the custom serializer, and handled flags
 * are carried in snapshots.
 */
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.States;
using ZALVETIA.GameSDK.ConsistentPhysics;
using ZALVETIA.Snapshots;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GALDAVIA.Directions;
using GALDAVIA.TacticalMode;
using UnityEngine;

public class DecisionHandler : SingletonInitializationBehaviour<DecisionHandler>, ICustomUnitySerialization, IConsistentPhysicsService, ISnapshotComponent
{
    [SerializeField] private Sprite _emptyDecisionPlaceholderSprite;
    public Sprite EmptyDecisionPlaceholderSprite => _emptyDecisionPlaceholderSprite;

    public int Order => 28;
    public Action InitializeSimulation => Initialize;
    public Action BeforePhysics2D => HandleOutstandingDecisions;
    public Action UpdateConsistent => CheckOutstandingDecisions;

    /// <summary>
    /// Pending visits, at most one per character (see AddOutstandingDecision); emptied at
    /// simulation start, after every handling pass and when a snapshot is restored at physics step
    /// 0.
    /// </summary>
    public List<OutstandingDecisionData> OutstandingDecisions { get; set; } = new List<OutstandingDecisionData>();

    [SerializeField]
    List<WaypointActionTypeImageMappingContainer> actionImageMapping = new List<WaypointActionTypeImageMappingContainer>();

    [Serializable]
    public class WaypointActionTypeImageMappingContainer
    {
        public GALDAVIA.TacticalMode.AWaypointAction.WaypointActionType actionType;
        public Sprite image;
    }

    /// <summary>
    /// Number of regular slots per character and waypoint; each array holds one more, the extra
    /// slot at index 5, which is never serialized and is emptied after each use.
    /// </summary>
    public const int characterWaypointDecisionSlots = 5;
    Dictionary<GALDAVIA.TacticalMode.AWaypointAction.WaypointActionType, Sprite> actionTypeImageLookup;

    /// <summary>
    /// Maps a character and waypoint to its slot array of length 6; every slot created for these
    /// arrays is also listed in allWaypointDecisionSlots, which serialization and snapshots walk.
    /// </summary>
    Dictionary<Character, Dictionary<Waypoint, WaypointDecisionSlot[]>> characterWPDecisions
        = new Dictionary<Character, Dictionary<Waypoint, WaypointDecisionSlot[]>>();

    List<WaypointDecisionSlot> allWaypointDecisionSlots = new List<WaypointDecisionSlot>();
    [SerializeField]
    List<LayerState> clearSavedDecisionsOnLayerStates;

    [Injected] StateManager stateManager;
    [SerializeField] string stateManagerName = null;

    [SerializeField]
    LayerState tacticModeLevelState = new LayerState("Ingame", "TacticMode");

    [SerializeField]
    LayerState errorLevelState = new LayerState("Ingame", "BuildMode");

    [Injected]
    LevelAmmunitionHandler levelAmmunitionHandler;

    /// <summary>
    /// Published map from each pending visit's unset slot to the reason it is unset; rebuilt on
    /// every consistent update.
    /// </summary>
    [Injected]
    RootBinding<Dictionary<WaypointDecisionSlot, DecisionValidity>> decisionInvalidReasonsBinding;

    public void Serialize(UnitySerializer serializer)
    {
        // Only regular slots are written; extra slots are rebuilt empty on load.
        UnitySerializer.Serialize(serializer, allWaypointDecisionSlots.Where(x => x.SlotIdx < characterWaypointDecisionSlots).ToList());
    }

    public void Deserialize(UnitySerializer serializer)
    {
        // Starting from empty means loaded slots replace the current ones rather than merging with
        // them.
        characterWPDecisions.Clear();
        allWaypointDecisionSlots.Clear();
        List<WaypointDecisionSlot> decisions;
        try
        {
            decisions = (List<WaypointDecisionSlot>)UnitySerializer.Deserialize(serializer, typeof(List<WaypointDecisionSlot>));
            // Entries whose character or waypoint no longer resolve are dropped; any read failure
            // is logged and treated as an empty list.
            decisions.RemoveAll(x => x.CorrespondingCharacter == null || x.CorrespondingWaypoint == null);
        }
        catch (Exception e)
        {
            Debug.LogError($"[DecisionHandler] {e}");
            decisions = new List<WaypointDecisionSlot>();
        }
        var helper = new List<DeserializationHelper>();
        for (int i = 0; i < decisions.Count; i++)
        {
            var slot = decisions[i];
            if (slot.SlotIdx < characterWaypointDecisionSlots)
            {
                var character = slot.CorrespondingCharacter;
                var waypoint = slot.CorrespondingWaypoint;
                // Arrays are created unfilled so loaded slots land at their own index; the helper
                // list records each character-waypoint pair once, even when several slots share
                // it.
                var array = GetCharacterWaypointSlots(character, waypoint, false);
                if(!helper.Exists(x => x.character == character && x.waypoint == waypoint))
                {
                    helper.Add(new DeserializationHelper
                    {
                        character = character,
                        waypoint = waypoint,
                        array = array,
                    });
                }
                // If two loaded slots share an index, the later one wins.
                array[slot.SlotIdx] = slot;
            }
        }
        for (int h = 0; h < helper.Count; h++)
        {
            var item = helper[h];
            // Gaps, including the extra slot at index 5, get fresh slots, and every array entry is
            // then listed once in allWaypointDecisionSlots.
            for (int i = 0; i < item.array.Length; i++)
            {
                var existingItem = item.array[i];
                if (existingItem == null)
                {
                    existingItem = new WaypointDecisionSlot
                    {
                        SlotIdx = i,
                        CorrespondingCharacter = item.character,
                        CorrespondingWaypoint = item.waypoint,
                    };
                    item.array[i] = existingItem;
                }
                allWaypointDecisionSlots.Add(existingItem);
            }
        }
        SetChanged();
    }

    /// <summary>
    /// Snapshot view of handled state as unique slot ids; assigning a list sets Handeled true for
    /// listed slots and false for all others, so [3, 7] leaves only those two handled.
    /// </summary>
    [ComponentSnapshot(false)]
    private List<int> HandeledWaypointActionSlots
    {
        get
        {
            return allWaypointDecisionSlots.Where(x => x.Handeled)
                                        .Select(x => x.UniqueSlotId)
                                        .ToList();
        }
        set
        {
            allWaypointDecisionSlots.ForEach(x => x.Handeled = value.Contains(x.UniqueSlotId));
        }
    }

    public bool HasAnyDecisionSaved => allWaypointDecisionSlots.Any(x => x.DecisionSaved);

    /// <summary>
    /// The getter returns a constant and only the setter matters: assigned at physics step 0, it
    /// clears pending visits and published invalid reasons; at any other step it does nothing.
    /// </summary>
    [ComponentSnapshot(false)]
    bool outstandingDecisionsDirtyWorkaroundReset
    {
        get { return true; }
        set
        {
            if (PhysicsStepper.Step == 0)
            {
                OutstandingDecisions.Clear();
                decisionInvalidReasonsBinding.Data.Clear();
                decisionInvalidReasonsBinding.SetChanged();
            }
        }
    }

    protected override IEnumerable AwakeEx()
    {
        // Waits until the three injected services resolve; the state manager is looked up under
        // stateManagerName.
        yield return WaitAll(base.AwakeEx(),
            GetService(out stateManager, stateManagerName),
            GetService(out levelAmmunitionHandler),
            GetService(out decisionInvalidReasonsBinding));
    }

    protected override void OnEnableEx()
    {
        base.OnEnableEx();
        PhysicsStepper.RegisterConsistentService(this);
        stateManager.LayerStateChanged += StateManager_LayerStateChanged;
        // ToDictionary throws if two mapping entries share an action type.
        actionTypeImageLookup = actionImageMapping.ToDictionary(x => x.actionType, x => x.image);
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
        PhysicsStepper.UnRegisterConsistentService(this);
        // Unsubscribing is skipped when no state manager was resolved.
        if (stateManager != null)
        {
            stateManager.LayerStateChanged -= StateManager_LayerStateChanged;
        }
    }

    private void StateManager_LayerStateChanged(LayerStateTransition transition)
    {
        // Entering any listed layer state from any other state wipes all saved slots.
        if (clearSavedDecisionsOnLayerStates.Exists(x => transition == LayerStateTransition.FromAnyToSpecific(x)))
        {
            ClearAll();
        }
    }

    private void Initialize()
    {
        OutstandingDecisions.Clear();
    }

    public void ClearAll()
    {
        // Both the lookup dictionary and allWaypointDecisionSlots are cleared, so no old slot is saved or rebuilt twice.
        characterWPDecisions.Clear();
        allWaypointDecisionSlots.Clear();
    }

    public void AddOutstandingDecision(Character character, IWaypointUseableEntity entity, Waypoint waypoint)
    {
        // A character that is already pending is ignored, even for another waypoint; the entry
        // direction is captured from the entity's current look direction for later auto-decisions.
        if (OutstandingDecisions.Exists(x => x.character == character))
        {
            return;
        }

        OutstandingDecisions.Add(new OutstandingDecisionData()
        {
            valid = true,
            character = character,
            entity = entity,
            waypoint = waypoint,
            entryDirection = entity.LookDirection,
        });
    }

    public bool AllOutstandingDecisionsHandled()
    {
        // Like the other queries, this can create slots and change auto-filled choices, because
        // GetNextUnhandeledDecisionSlot re-evaluates the slot it returns.
        for (int i = 0; i < OutstandingDecisions.Count; i++)
        {
            var outstandingDecision = OutstandingDecisions[i];
            DecisionValidity invalidReason;
            var nextDecisionSlot = GetNextUnhandeledDecisionSlot(outstandingDecision, out invalidReason);
            if (!nextDecisionSlot.DecisionSaved)
            {
                return false;
            }
        }
        return true;
    }

    public bool ExtraSlotNeeded(Character character, Waypoint waypoint)
    {
        var outstanding = OutstandingDecisions.FirstOrDefault(x => x.character == character && x.waypoint == waypoint);
        // FirstOrDefault yields a default struct with valid false when the pair is not pending.
        if (!outstanding.valid)
        {
            return false;
        }

        DecisionValidity invalidReason;
        var nextDecisionSlot = GetNextUnhandeledDecisionSlot(outstanding, out invalidReason);
        // True once all five regular slots are handled and the search has reached the extra slot
        // at index 5.
        return nextDecisionSlot.SlotIdx >= characterWaypointDecisionSlots;
    }

    public Sprite GetWaypointActionDecisionSprite(AWaypointAction.WaypointActionType actionType)
    {
        // Throws KeyNotFoundException for an action type that has no mapped sprite.
        return actionTypeImageLookup[actionType];
    }

    public WaypointDecisionSlot[] GetCharacterWaypointSlots(Character character, Waypoint waypoint)
    {
        return GetCharacterWaypointSlots(character, waypoint, true);
    }

    /// <summary>
    /// When fillNewArrays is false, a new array is left empty for Deserialize to fill; otherwise
    /// all six slots are created and registered.
    /// </summary>
    private WaypointDecisionSlot[] GetCharacterWaypointSlots(Character character, Waypoint waypoint, bool fillNewArrays = true)
    {
        if (!characterWPDecisions.TryGetValue(character, out var waypointDict))
        {
            waypointDict = new Dictionary<Waypoint, WaypointDecisionSlot[]>();
            characterWPDecisions.Add(character, waypointDict);
        }
        if (!waypointDict.TryGetValue(waypoint, out var array))
        {
            array = new WaypointDecisionSlot[1 + characterWaypointDecisionSlots];
            waypointDict.Add(waypoint, array);
            if (fillNewArrays)
            {
                for (int i = 0; i < (1 + characterWaypointDecisionSlots); i++)
                {
                    var newSlot = new WaypointDecisionSlot
                    {
                        SlotIdx = i,
                        CorrespondingCharacter = character,
                        CorrespondingWaypoint = waypoint,
                    };
                    array[i] = newSlot;
                    allWaypointDecisionSlots.Add(newSlot);
                }
            }
        }
        return array;
    }

    public void SetWaypointDecision(WaypointDecisionSlot slot, AWaypointAction waypointAction, bool isAutoDecision = false)
    {
        slot.AutoDecisionFlag = isAutoDecision;
        slot.SelectedAction = waypointAction;
        slot.SetChanged();
        SetChanged();
    }

    public WaypointDecisionSlot GetBestMatchingDecisionSlot(Character character, Waypoint waypoint)
    {
        var outstanding = OutstandingDecisions.FirstOrDefault(x => x.character == character && x.waypoint == waypoint);
        // Returns the pending slot for this pair only while it still lacks a decision; otherwise
        // null.
        if (outstanding.valid)
        {
            WaypointDecisionSlot invalidSlot = GetNextUnhandeledDecisionSlot(outstanding, out DecisionValidity invalidReason);
            if (!invalidSlot.DecisionSaved)
            {
                return invalidSlot;
            }
        }
        return null;
    }

    public OutstandingDecisionData GetNextOutstandingDecisionData()
    {
        // Returns a default entry with valid false when every pending visit already has a
        // decision.
        return OutstandingDecisions.FirstOrDefault(x =>
       {
           DecisionValidity invalidReason;
           var nextDecisionSlot = GetNextUnhandeledDecisionSlot(x, out invalidReason);
           return !nextDecisionSlot.DecisionSaved;
       });
    }

    public List<AWaypointAction> GetSlotAvailableWaypointActions(WaypointDecisionSlot slot)
    {
        // Required slots offer only actions performable now; other slots offer every action the
        // character is skilled for. Both kinds need ammunition for the action type in the level.
        return GetAvailableWaypointActions(slot, IsRequiredSlot(slot));
    }

    public bool IsRequiredSlot(WaypointDecisionSlot slot)
    {
        // A slot is required when it is the next unhandled slot of some pending visit.
        return OutstandingDecisions.Exists(x =>
        {
            var nextSlot = GetNextUnhandeledDecisionSlot(x, out _);
            return nextSlot == slot;
        });
    }

    private List<AWaypointAction> GetAvailableWaypointActions(WaypointDecisionSlot slot, bool onlyCurrentlyPerformable)
    {
        if (onlyCurrentlyPerformable)
        {
            return slot.CorrespondingWaypoint.WaypointActions.Where(x => levelAmmunitionHandler.AmmunitionInLevel(x.ActionType)
                                                                        && x.CanPerform(slot.CorrespondingCharacter)).ToList();
        }
        else
        //initial decision situation -> all actions the character is skilled for 
        {
            return slot.CorrespondingWaypoint.WaypointActions.Where(x => levelAmmunitionHandler.AmmunitionInLevel(x.ActionType)
                                                                        && slot.CorrespondingCharacter.IsSkilled(x.ActionType)).ToList();
        }
    }

    #region decision helper

    public enum DecisionValidity
    {
        Valid,
        NotSet,
        NoAmmunition,
        NoUsesLeft,
    }

    private WaypointDecisionSlot GetNextUnhandeledDecisionSlot(OutstandingDecisionData outstandingDecision, out DecisionValidity validity)
    {
        WaypointDecisionSlot unhandledDecisionSlot = null;
        var decisionArray = GetCharacterWaypointSlots(outstandingDecision.character, outstandingDecision.waypoint);
        // Takes the first unhandled slot; if all six are handled the loop ends on the last one, so
        // the extra slot is returned. Example: with slots 0 and 1 handled, slot 2 is returned.
        for (int i = 0; i < decisionArray.Length; i++)
        {
            unhandledDecisionSlot = decisionArray[i];
            if (!unhandledDecisionSlot.Handeled)
            {
                break;
            }
        }

        var availableActions = GetAvailableWaypointActions(unhandledDecisionSlot, true);

        // For an unset slot an auto-decision is tried, and the result is Valid only if one was
        // found.
        if (!unhandledDecisionSlot.DecisionSaved)
        {
            TryFillAutoDecisionSlot(unhandledDecisionSlot, outstandingDecision.entryDirection, availableActions);
            validity = unhandledDecisionSlot.DecisionSaved ? DecisionValidity.Valid : DecisionValidity.NotSet;
        }
        else if (!unhandledDecisionSlot.SelectedAction.CanPerform(outstandingDecision.character))
        {
            // A saved action that can no longer be performed is replaced by an auto-decision if
            // one exists; the reason is NoUsesLeft for an operate action and NoAmmunition for any
            // other.
            var failedAction = unhandledDecisionSlot.SelectedAction;
            TryFillAutoDecisionSlot(unhandledDecisionSlot, outstandingDecision.entryDirection, availableActions);
            if (failedAction is GALDAVIA.TacticalMode.WaypointActionInteractable_Operate)
                validity = DecisionValidity.NoUsesLeft;
            else
            validity = DecisionValidity.NoAmmunition;
        }
        else if (unhandledDecisionSlot.AutoDecisionFlag)
        {
            // Auto-filled choices are recomputed on every call, so they follow the current entry
            // direction and the currently performable actions.
            TryFillAutoDecisionSlot(unhandledDecisionSlot, outstandingDecision.entryDirection, availableActions);
            validity = DecisionValidity.NotSet;
        }
        else
        {
            // Callers in this class read the reason only for unsaved slots, so the value given for
            // a kept manual decision is not used.
            validity = DecisionValidity.NotSet;
        }

        return unhandledDecisionSlot;
    }

    private enum AutoDecisionMode
    {
        SingleDirectionAction,
        FirstDirectionInSameDirection,
    }

    [SerializeField]
    AutoDecisionMode autoDecisionMode;

    private void TryFillAutoDecisionSlot(WaypointDecisionSlot decisionSlot, Direction entryDirection, List<AWaypointAction> performableActions)
    {
        // The selection is cleared first, so a slot with no matching action ends up unset rather
        // than keeping its old choice.
        decisionSlot.SelectedAction = null;
        decisionSlot.AutoDecisionFlag = false;

        switch (autoDecisionMode)
        {
            case AutoDecisionMode.SingleDirectionAction:
                // Picks the only performable action, whatever its kind; with zero or several
                // actions, nothing is chosen.
                if (performableActions.Count == 1)
                {
                    var autoAction = performableActions[0];

                    SetWaypointDecision(decisionSlot, autoAction, true);
                }
                break;

            case AutoDecisionMode.FirstDirectionInSameDirection:
                // Picks the first direction action that points the way the entity faced when the
                // visit was added.
                var availableAutoDecision = performableActions.OfType<GALDAVIA.TacticalMode.WaypointActionDirection>().FirstOrDefault(a => a.Direction == entryDirection);
                if (availableAutoDecision != null)
                {
                    SetWaypointDecision(decisionSlot, availableAutoDecision, true);
                }
                break;

            default:
                break;
        }
    }

    #endregion

    private struct DeserializationHelper
    {
        public Character character;
        public Waypoint waypoint;
        public WaypointDecisionSlot[] array;
    }

    /// <summary>
    /// valid is true only on entries made by AddOutstandingDecision, which tells them apart from
    /// FirstOrDefault's default.
    /// </summary>
    public struct OutstandingDecisionData
    {
        public bool valid;
        public Character character;
        public IWaypointUseableEntity entity;
        public Waypoint waypoint;
        public Direction entryDirection;
    }

    #region snapshots

    public void BeforeSnapshot()
    {

    }

    #endregion

    /// <summary>
    /// Rebuilds the published reasons for every pending visit whose next slot is unset and, if
    /// there is any, sets the tactic mode layer state.
    /// </summary>
    private void CheckOutstandingDecisions()
    {
        var allDecisionsValid = true;
        decisionInvalidReasonsBinding.Data.Clear();
        for (int i = 0; i < OutstandingDecisions.Count; i++)
        {
            var outstandingDecision = OutstandingDecisions[i];
            DecisionValidity invalidReason;
            var nextDecisionSlot = GetNextUnhandeledDecisionSlot(outstandingDecision, out invalidReason);
            if (!nextDecisionSlot.DecisionSaved)
            {
                decisionInvalidReasonsBinding.Data.Add(nextDecisionSlot, invalidReason);
                allDecisionsValid = false;
            }
        }
        decisionInvalidReasonsBinding.SetChanged();
        if (!allDecisionsValid)
        {
            stateManager.Set(tacticModeLevelState, false);
        }
    }

    /// <summary>
    /// Performs each pending visit's next saved action with that slot's action metadata, then marks
    /// the slot handled.
    /// </summary>
    private void HandleOutstandingDecisions()
    {
        for (int i = 0; i < OutstandingDecisions.Count; i++)
        {
            var outstandingDecision = OutstandingDecisions[i];
            var currentDecisionToPerform = GetNextUnhandeledDecisionSlot(outstandingDecision, out DecisionValidity invalidReason);
            if (!currentDecisionToPerform.DecisionSaved)
            {
                // On an unset slot the error layer state is set and later pending visits are
                // skipped; the list is still emptied below.
                Debug.LogError($"[DecisionHandler] Unhandeled decision in HandleOutstandingDecisions must never happen!");
                stateManager.Set(errorLevelState, false);
                break;
            }
            else
            {
                currentDecisionToPerform.SelectedAction.Perform(outstandingDecision.character, outstandingDecision.entity, currentDecisionToPerform.GetActionMeta(currentDecisionToPerform.SelectedAction));
                currentDecisionToPerform.Handeled = true;
                if (currentDecisionToPerform.SlotIdx >= characterWaypointDecisionSlots)
                {
                    // The extra slot is emptied after use, so the next visit beyond five decisions
                    // needs a new choice.
                    currentDecisionToPerform.ClearSlot();
                    SetWaypointDecision(currentDecisionToPerform, null, false);
                }
            }
        }
        OutstandingDecisions.Clear();
    }
}
