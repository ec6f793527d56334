/*
 * Tests of tactic-mode decisions. The constructor builds a fresh level for each test and keeps the
 * handler, state manager, invalid-decision dictionary, waypoints and actions in fields. Tests
 * queue a character at a waypoint with AddOutstandingDecision, let UpdateConsistent fill in or
 * list slots, then call BeforePhysics2D to perform them. Each test then checks slot state, the
 * invalid dictionary and the "Ingame" layer state. One test adds UI binding components that follow
 * the selected slot over frames, and one checks a Store, Clear and Restore round trip of the
 * decisions savegame.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using GALDAVIA.Directions;
using GALDAVIA.Entities.Humanoid;
using GALDAVIA.TacticalMode;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.States;
using ZALVETIA.GameSDK.ConsistentPhysics;
using ZALVETIA.Serializer;
using ZALVETIA.Snapshots;
using static DecisionHandler;
using ActionType = GALDAVIA.TacticalMode.AWaypointAction.WaypointActionType;

namespace Game.Tests
{
    /// <summary>
    /// Tactic mode: the level's systems (states with the "Ingame" layer, ammunition, the invalid-decisions
    /// binding, DecisionHandler, CharacterRegistry) and a loaded level built in code: under the
    /// deserialization root a character, a corridor waypoint with one way on and a crossing with left,
    /// right and a cannon, each referenced by id; a humanoid walks them. The handler's two phases are
    /// called as PhysicsStepper calls them.
    /// </summary>
    public class TacticModeTests : EngineTest
    {
        /// <summary>
        /// Assigned by Level during construction, so each test works on its own objects.
        /// </summary>
        private DecisionHandler handler;
        private StateManager states;
        private Dictionary<WaypointDecisionSlot, DecisionValidity> invalid;
        private Character hero;
        private Waypoint corridor, crossing;
        private WaypointActionDirection onward, left, right;
        private WaypointActionInteractable_Shoot shoot;
        private PhysicsEntity_Humanoid walker;

        public TacticModeTests()
        {
            // With no gravity, only the performed actions change the walker between frames.
            Physics2D.gravity = Vector2.zero;
            ComponentSnapshotSystem.ClearSnapshots();
            // Clears cached references so ids 1 to 7 registered by Level are the only ones in
            // play.
            CSSceneReferences.ClearCache();
            Level();
        }

        /// <summary>
        /// Sets the id and caches the component under it so lookups by that id find it. The
        /// component is returned so calls can be chained.
        /// </summary>
        private static T Ref<T>(T component, int refId) where T : Component, ISerializableReference
        {
            component.RefID = refId;
            CSSceneReferences.CacheReference(refId, component);
            return component;
        }

        private static T Action<T>(Waypoint waypoint, int refId, params (string, object)[] fields) where T : AWaypointAction
        {
            // The child is named after the action type and id, for example
            // WaypointActionDirection3, and the given fields are set on the new action before its
            // id is registered.
            return Ref(SceneBuilder.Add<T>(SceneBuilder.Child(waypoint.gameObject, typeof(T).Name + refId), fields), refId);
        }

        private void Level()
        {
            var systems = new GameObject("Level Systems");
            // Components added to an inactive object do not Awake until it is activated. Their
            // fields are therefore all set before activation at 200.
            systems.SetActive(false);
            // Two layers are defined. Ingame has the states BuildMode, TacticMode and Simulation,
            // and the tests find it in BuildMode before any decision is listed.
            states = SceneBuilder.Add<StateManager>(SceneBuilder.Child(systems, "States"), ("layerDefinitions", Program.LayerDefinitions(
                ("Menu", "Main", new[] { "Main", "Levels" }), ("Ingame", "BuildMode", new[] { "BuildMode", "TacticMode", "Simulation" }))));
            // Only one shot is available in the level, so a second saved shot becomes NoAmmunition
            // in the second test.
            SceneBuilder.Add<LevelAmmunitionHandler>(systems, ("levelAmmunition", new List<LevelAmmunitionHandler.AmmunitionContainer>
                { new LevelAmmunitionHandler.AmmunitionContainer { actionType = ActionType.Shoot, amount = 1 } }));
            invalid = new Dictionary<WaypointDecisionSlot, DecisionValidity>();
            // The same dictionary is held in the field, so tests read the invalid decisions
            // directly from it.
            SceneBuilder.Add<RootBinding<Dictionary<WaypointDecisionSlot, DecisionValidity>>>(SceneBuilder.Child(systems, "DecisionInvalidities"), ("rootData", invalid));
            // Entering Menu/Levels clears all saved decisions (asserted at 247).
            handler = SceneBuilder.Add<DecisionHandler>(systems, ("clearSavedDecisionsOnLayerStates", new List<LayerState> { new LayerState("Menu", "Levels") }));
            SceneBuilder.Add<CharacterRegistry>(systems);
            systems.SetActive(true);
            EntitiesTests.Systems();

            var root = new GameObject("DeserializationRoot");
            // The hero's skills are Move and Shoot. The action picker offers these.
            hero = Ref(SceneBuilder.Add<Character>(SceneBuilder.Child(root, "Hero"), ("skills", new List<ActionType> { ActionType.Move, ActionType.Shoot })), 1);
            corridor = Ref(SceneBuilder.Child(root, "Corridor").AddComponent<Waypoint>(), 2);
            onward = Action<WaypointActionDirection>(corridor, 3, ("direction", Direction.Right));
            crossing = Ref(SceneBuilder.Child(root, "Crossing").AddComponent<Waypoint>(), 4);
            left = Action<WaypointActionDirection>(crossing, 5, ("direction", Direction.Left));
            right = Action<WaypointActionDirection>(crossing, 6, ("direction", Direction.Right));
            shoot = Action<WaypointActionInteractable_Shoot>(crossing, 7);
            // The walker starts flipped. Turning right clears Flipped and turning left sets it
            // again, which shows an action was performed.
            walker = EntitiesTests.Humanoid<PhysicsEntity_Humanoid>("Walker", 0f, 0f, flipped: true);
            // Two frames let the level components start before a test begins.
            Frames(2);
        }

        [Fact]
        public void TacticModeDecisions()
        {
            // One performable action: filled in by itself and performed before the next physics step.
            handler.AddOutstandingDecision(hero, walker, corridor);
            // The corridor has one action, so it is selected automatically. No invalid entry
            // appears and the layer stays in BuildMode.
            handler.UpdateConsistent();
            var corridorSlot = handler.GetCharacterWaypointSlots(hero, corridor)[0];
            Assert.Equal((onward, true), (corridorSlot.SelectedAction, corridorSlot.AutoDecisionFlag));
            Assert.Empty(invalid);
            Assert.Equal("BuildMode", states.GetState("Ingame"));
            // Performs the chosen action: the walker turns right and the slot is marked handled.
            handler.BeforePhysics2D();
            Assert.Equal((false, true), (walker.Flipped, corridorSlot.Handeled));
            // Step 0 is recorded after the corridor is handled but before the crossing is reached.
            ComponentSnapshotSystem.CreateSnapshot(0);

            // Several: the slot stays unset, is listed with its reason and the level goes into tactic mode.
            handler.AddOutstandingDecision(hero, walker, crossing);
            handler.UpdateConsistent();
            var slot = handler.GetCharacterWaypointSlots(hero, crossing)[0];
            // The crossing offers three actions, so none is chosen. The slot is listed as NotSet
            // and the level switches to TacticMode.
            Assert.Equal(new[] { KeyValuePair.Create(slot, DecisionValidity.NotSet) }, invalid);
            Assert.Equal("TacticMode", states.GetState("Ingame"));
            // Available actions come in the crossing's child order: left, right, shoot.
            Assert.Equal(new AWaypointAction[] { left, right, shoot }, handler.GetSlotAvailableWaypointActions(slot));
            handler.SetWaypointDecision(slot, left);
            // Once a decision is set, the next UpdateConsistent removes the slot from the invalid
            // list.
            handler.UpdateConsistent();
            Assert.Empty(invalid);
            handler.BeforePhysics2D();
            Assert.Equal((true, true), (walker.Flipped, slot.Handeled));
            Assert.Empty(handler.OutstandingDecisions);

            // A snapshot gives back which slots were handled; a listed layer state wipes the saved decisions.
            ComponentSnapshotSystem.RestoreSnapshot(0, true);
            Assert.Equal((true, false), (corridorSlot.Handeled, slot.Handeled));
            states.Set(new LayerState("Menu", "Levels"));
            Assert.False(handler.HasAnyDecisionSaved);
            Assert.False(handler.GetCharacterWaypointSlots(hero, crossing)[0].DecisionSaved);
        }

        [Fact]
        public void ASavedShotWithoutAmmunitionLeftIsListedAndAnUnsetDecisionAtThePhysicsStepGoesToBuildMode()
        {
            var slots = handler.GetCharacterWaypointSlots(hero, crossing);
            // Both slots save a shot, but the level has only one.
            handler.SetWaypointDecision(slots[0], shoot);
            handler.SetWaypointDecision(slots[1], shoot);
            handler.AddOutstandingDecision(hero, walker, crossing);
            handler.UpdateConsistent();
            // The first slot uses up the only shot.
            handler.BeforePhysics2D();
            Assert.True(slots[0].Handeled);

            handler.AddOutstandingDecision(hero, walker, crossing);
            handler.UpdateConsistent();
            // The second shot now has no ammunition: it is listed as NoAmmunition and shoot is no
            // longer offered.
            Assert.Equal(new[] { KeyValuePair.Create(slots[1], DecisionValidity.NoAmmunition) }, invalid);
            Assert.Equal(new AWaypointAction[] { left, right }, handler.GetSlotAvailableWaypointActions(slots[1]));
            Assert.Equal("TacticMode", states.GetState("Ingame"));
            // Reaching the physics step with a listed decision sends the layer back to BuildMode
            // and leaves the slot unhandled.
            handler.BeforePhysics2D();
            Assert.Equal("BuildMode", states.GetState("Ingame"));
            Assert.False(slots[1].Handeled);
        }

        private static GameObject Prefab(GameObject holder, string name, params System.Type[] components)
        {
            // The prefab is a child of the inactive holder, so the components added below do not
            // Awake on it.
            var prefab = SceneBuilder.Child(holder, name);
            foreach (var type in components)
                prefab.AddComponent(type);
            return prefab;
        }

        /// <summary>
        /// Invokes the button's listeners directly, as a press would, without any input.
        /// </summary>
        private static void Click(GameObject entry) => entry.GetComponent<Button>().onClick.Invoke();

        [Fact]
        public void DecisionTimelineActionPickerNextCriticalDecisionAndInvalidDecisionList()
        {
            // Prefabs as the UI holds them (under an inactive holder, as assets are not in the scene).
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var action = Prefab(prefabs, "Action", typeof(Button), typeof(WaypointActionRootBinding));
            SceneBuilder.Add<SaveDecisionAndDeselectSlotButton>(action, ("SourceName", "SelectedSlot"));
            var delete = Prefab(prefabs, "Delete", typeof(Button));
            SceneBuilder.Add<RemoveDecisionAndDeselectSlotButton>(delete, ("SourceName", "SelectedSlot"));
            var decisionSlot = Prefab(prefabs, "DecisionSlot", typeof(RectTransform), typeof(DecisionSlotRootBinding), typeof(SlotDecisionSavedVisibility), typeof(Button));
            SceneBuilder.Add<CharacterWaypointSlotSelectorButton>(decisionSlot, ("Source2Name", "SelectedSlot"));
            var group = Prefab(prefabs, "Group");
            SceneBuilder.Child(group, "DecisionParent");
            var invalidEntry = Prefab(prefabs, "Invalid", typeof(DecisionSlotInvalidityRootBinding), typeof(DecisionSlotRootBinding));

            var ui = new GameObject("Tactic UI");
            // Kept inactive until every UI component is configured, so they bind only once their
            // names and prefabs are set.
            ui.SetActive(false);
            SceneBuilder.Add<RootBinding<Character>>(SceneBuilder.Child(ui, "SelectedCharacter"));
            SceneBuilder.Add<RootBinding<Waypoint>>(SceneBuilder.Child(ui, "SelectedWaypoint"));
            var selected = SceneBuilder.Add<DecisionSlotRootBinding_Extended>(SceneBuilder.Child(ui, "SelectedSlot"),
                ("selectedCharacterBidningName", "SelectedCharacter"), ("selectedWaypointBindingName", "SelectedWaypoint"));
            SceneBuilder.Add<CriticalDecisionCharacterAndWaypointSetter>(ui, ("tacticMode", new LayerState("Ingame", "TacticMode")),
                ("selectedCharacterBindingName", "SelectedCharacter"), ("selectedWaypointBindingName", "SelectedWaypoint"));
            SceneBuilder.Add<CharacterWaypointSlotAutoSelector>(ui, ("characterBindingName", "SelectedCharacter"),
                ("waypointBidingName", "SelectedWaypoint"), ("selectedDecisionSlotBindingName", "SelectedSlot"));
            var timeline = SceneBuilder.Add<CharacterDecisionsSlotsListCreator>(SceneBuilder.Child(ui, "Timeline"), ("actionsParentPrefab", Prefab(prefabs, "Slots")),
                ("actionsParentPrefab_ExtraSlot", Prefab(prefabs, "ExtraSlot")), ("actionGroupPrefab", group), ("decisionSlotPrefab", decisionSlot),
                ("createAllEmptyPrefabs", true), ("characterBindingName", "SelectedCharacter"), ("waypointBindingName", "SelectedWaypoint"));
            var picker = SceneBuilder.Add<SlotDecisionsListCreator>(SceneBuilder.Child(ui, "ActionPicker"), ("selectedSlotBindingName", "SelectedSlot"),
                ("deleteSlotDecisionPrefab", delete), ("decisionActionPrefabsMapping", new List<SlotDecisionsListCreator.DecisionPrefabMappingContainer>
                {
                    new SlotDecisionsListCreator.DecisionPrefabMappingContainer { actionType = ActionType.Move, prefab = action },
                    new SlotDecisionsListCreator.DecisionPrefabMappingContainer { actionType = ActionType.Shoot, prefab = action },
                }));
            var invalidList = SceneBuilder.Add<DecisionSlotInvalidityListCreator>(SceneBuilder.Child(ui, "InvalidDecisions"), ("prefab", invalidEntry),
                ("invaliditiesBindingName", "DecisionInvalidities"));
            var anyInvalid = SceneBuilder.Add<ListCountGreaterThresholdVisibility>(SceneBuilder.Child(ui, "AnyInvalid"), ("SourceName", "InvalidDecisions"));
            var go = SceneBuilder.Add<AllCriticalDecisionsHandeledLayerButton>(SceneBuilder.Child(ui, "Go"), ("layer", "Ingame"), ("state", "Simulation"),
                ("tacticState", new LayerState("Ingame", "TacticMode")));
            go.gameObject.AddComponent<Button>();
            ui.SetActive(true);
            // Three frames let the bindings resolve before decisions are queued.
            Frames(3);
            var slots = handler.GetCharacterWaypointSlots(hero, crossing);

            // Entering tactic mode selects the critical decision: the crossing's first slot, its actions offered.
            handler.AddOutstandingDecision(hero, walker, crossing);
            handler.UpdateConsistent();
            // Frames let the UI react to the switch into TacticMode.
            Frames(3);
            // Entering TacticMode selects the hero and crossing, and the auto selector then picks
            // the first slot.
            Assert.Same(slots[0], selected.Data);
            // One picker entry per available action, in order. There is no delete entry while the
            // slot has no saved decision (compare 358).
            Assert.Equal(new[] { "Move_Left", "Move_Right", "Shoot" }, picker.transform.Cast<Transform>().Select(t => t.tag));
            // The timeline's slot bindings hold the first five slots of the crossing, in order.
            Assert.Equal(slots.Take(5), timeline.GetComponentsInChildren<DecisionSlotRootBinding>().Select(b => b.Data));
            var firstSlotSaved = timeline.GetComponentInChildren<SlotDecisionSavedVisibility>();
            Assert.False(firstSlotSaved.IsVisible);
            var invalidRow = invalidList.transform.GetChild(0);
            Assert.Equal((DecisionValidity.NotSet, slots[0]), (invalidRow.GetComponent<DecisionSlotInvalidityRootBinding>().Data, invalidRow.GetComponent<DecisionSlotRootBinding>().Data));
            Assert.True(anyInvalid.IsVisible);
            // With an invalid decision still listed, go does not leave TacticMode.
            Click(go.gameObject);
            Assert.Equal("TacticMode", states.GetState("Ingame"));

            // Saving "left" deselects the slot; the timeline and the invalid list follow, and "go" may leave tactic mode.
            Click(picker.transform.GetChild(0).gameObject);
            handler.UpdateConsistent();
            Frames(3);
            // Deselecting empties the picker.
            Assert.Equal((left, false, 0), (slots[0].SelectedAction, selected.IsBound, picker.transform.childCount));
            Assert.True(timeline.GetComponentInChildren<SlotDecisionSavedVisibility>().IsVisible);
            Assert.Equal((0, false), (invalidList.transform.childCount, anyInvalid.IsVisible));
            // With nothing invalid, go switches Ingame to Simulation.
            Click(go.gameObject);
            Assert.Equal("Simulation", states.GetState("Ingame"));

            // An optional slot with a saved decision offers the skilled actions and a delete entry, which clears it.
            handler.SetWaypointDecision(slots[1], right);
            Frames(3);
            // The second selector button in the timeline selects slots[1].
            Click(timeline.GetComponentsInChildren<CharacterWaypointSlotSelectorButton>()[1].gameObject);
            Frames(3);
            Assert.Same(slots[1], selected.Data);
            // The fourth entry, Untagged, is the delete prefab, added because the slot has a saved
            // decision.
            Assert.Equal(new[] { "Move_Left", "Move_Right", "Shoot", "Untagged" }, picker.transform.Cast<Transform>().Select(t => t.tag));
            // Delete clears the saved action and deselects the slot.
            Click(picker.transform.GetChild(3).gameObject);
            Assert.Equal((null, false), (slots[1].SelectedAction, selected.IsBound));
        }

        [Fact]
        public void TacticDecisionsSavegame()
        {
            var savegame = new GameObject("Savegame").AddComponent<TacticModeDecisionsSavegameHandler>();
            // Nothing has been decided yet, so there is nothing to save.
            Assert.False(savegame.HasDataToSave);
            var slots = handler.GetCharacterWaypointSlots(hero, crossing);
            handler.SetWaypointDecision(slots[0], left);
            handler.SetWaypointDecision(slots[2], shoot);
            Assert.True(savegame.HasDataToSave);

            // Store captures the decisions, and Clear(false) leaves nothing to save. Restore then
            // builds new slot objects (asserted at 380) for all six slots, with the saved actions
            // at indices 0 and 2.
            var data = savegame.Store();
            savegame.Clear(false);
            Assert.False(savegame.HasDataToSave);
            savegame.Restore(data);
            var restored = handler.GetCharacterWaypointSlots(hero, crossing);
            Assert.Equal(new AWaypointAction[] { left, null, shoot, null, null, null }, restored.Select(s => s.SelectedAction));
            Assert.Equal(Enumerable.Range(0, 6), restored.Select(s => s.SlotIdx));
            Assert.NotSame(slots[0], restored[0]);

            // Slots whose waypoint is no longer in the level are dropped.
            CSSceneReferences.CacheReference(crossing.RefID, null);
            savegame.Restore(data);
            Assert.False(savegame.HasDataToSave);
        }
    }
}
