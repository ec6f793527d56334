/*
 * Builds the decision slot list for the bound character at the bound waypoint, and rebuilds it
 * from scratch on every service change. AwakeEx resolves both bindings, DecisionHandler and an
 * optional slot registry. Recreate then destroys the old children and asks DecisionHandler for the
 * slot array. It groups consecutive saved decisions into action-group prefabs, with placeholders
 * for unsaved ones, and treats the array's last element separately as the extra slot. Every
 * decision slot it creates is registered so its screen position can be looked up.
 */
using ZALVETIA.Essentials;
using System.Collections;
using System.Collections.Generic;
using GALDAVIA.TacticalMode;
using UnityEngine;

/// <summary>
/// create instances of slots (actionGroupPrefab) for each Decision (+ preview)
/// </summary>
public class CharacterDecisionsSlotsListCreator : InitializationBehaviour
{

	#region Fields/Properties (alphabetical)

	/// <summary>
	/// Container created once per rebuild directly under this transform; every action group for the
	/// regular slots goes inside it.
	/// </summary>
	[SerializeField]
	private GameObject actionsParentPrefab;

	[SerializeField]
	private GameObject actionsParentPrefab_ExtraSlot;

	[SerializeField]
	[Tooltip("The name of the child transform (within actionGroupPrefab) where decisionSlotPrefab (or optionalEmptySlotPrefab) should be instantiated")]
	private string decisionPrefabParentName = "DecisionParent";

	/// <summary>
	/// Created once per flushed group of saved decisions and once per placeholder; decision slots
	/// go into the child that GetDecisionParent finds.
	/// </summary>
	[SerializeField]
	private GameObject actionGroupPrefab;

	/// <summary>
	/// Instances are named DecisionSlot_, then SlotIdx, then decisionSlotNamePostfix; slot 3 with
	/// postfix "_P" gives DecisionSlot_3_P.
	/// </summary>
	[SerializeField]
	private GameObject decisionSlotPrefab;

	[SerializeField]
	private string decisionSlotNamePostfix = "";

	[SerializeField]
	[Tooltip("false: only neccesary placeholders (between other non-empty slots are created. i.e. preview)")]
	private bool createAllEmptyPrefabs;

	[SerializeField]
	private string characterBindingName = "";

	[Injected]
	private IBinding<Character> characterBinding;

	[SerializeField]
	private string waypointBindingName = "";

	[Injected]
	private IBinding<Waypoint> waypointBinding;

	[Injected]
	private DecisionHandler decisionHandler;

	/// <summary>
	/// Obtained with TryGetService, so it may stay null; every use checks it for null first.
	/// </summary>
	[Injected]
	SelectedDecisionSlotToSlotRectPositionBinding slotsRegistry;

	#endregion



	#region Init

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), this.GetService<IBinding<Character>>(out this.characterBinding, this.characterBindingName, false, true, true),
			this.GetService<IBinding<Waypoint>>(out this.waypointBinding, this.waypointBindingName, false, true, true),
			this.GetService<DecisionHandler>(out this.decisionHandler, null, false, true, true),
			this.TryGetService<SelectedDecisionSlotToSlotRectPositionBinding>(out this.slotsRegistry));
    }

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		this.Recreate();
	}

    #endregion



    #region Instantiate Child-GameObjects

	private void Recreate()
	{
		// Old children go first so each rebuild starts empty, and the registry is cleared so it
		// keeps no RectTransforms of destroyed slots.
		this.transform.DestroyChildrenImmediate();

		if (this.slotsRegistry != null)
			this.slotsRegistry.ClearRegisteredSlots();

		// If either binding is unbound, the list stays empty.
		if (!this.characterBinding.IsBound || !this.waypointBinding.IsBound)
			return;

		// get current decisions for character at current waypoint
		var currentDecisions = this.decisionHandler.GetCharacterWaypointSlots(this.characterBinding.Data, this.waypointBinding.Data);

		using (var unlock = Initializer.Lock())
		{
			var currentGroupObject = this.actionsParentPrefab.Instantiate(this.transform);
			List<WaypointDecisionSlot> currentGroup = new List<WaypointDecisionSlot>();
			List<WaypointDecisionSlot> groupRegistryBuffer = new List<WaypointDecisionSlot>();


			// The last element is left out because it is the extra slot handled below; for an
			// array of 5, indices 0 to 3 are grouped.
			for (int i = 0; i < currentDecisions.Length - 1; i++)
			{
				var dec = currentDecisions[i];

				// Saved decisions collect into the current group. Unsaved ones wait in
				// groupRegistryBuffer until the next flush, where they are placed ahead of the
				// group.
				if (dec.DecisionSaved)
				{
					currentGroup.Add(dec);
				}
				else
				{
					groupRegistryBuffer.Add(dec);
				}

				// Flush at the last regular index, or when the group holds saved decisions and
				// this one is a Move or the next is unsaved. Take saved Attack, saved Move,
				// unsaved, saved, extra: index 1 flushes a two-slot group, index 2 only buffers,
				// and index 3 flushes a placeholder for index 2 and then a one-slot group.
				if (i == currentDecisions.Length - 2 || (currentGroup.Count > 0 && (dec.SelectedAction.ActionType == AWaypointAction.WaypointActionType.Move || !currentDecisions[i + 1].DecisionSaved)))
				{
					GameObject currentSlotDefinition = null;

					bool isEmpty = false;
					// isEmpty can only be true at the final flush, because every other flush needs
					// a non-empty group; buffered slots then get a placeholder only if handled or
					// required.
					if (!this.createAllEmptyPrefabs && currentGroup.Count == 0)
						isEmpty = true;

					foreach (var groupDecision in groupRegistryBuffer)
					{
						if (!isEmpty || groupDecision.Handeled || this.decisionHandler.IsRequiredSlot(groupDecision))
						{
							var slotObject = this.actionGroupPrefab.Instantiate(currentGroupObject.transform);

							// Without createAllEmptyPrefabs the action group stays an empty
							// placeholder that keeps the spacing; with it, each buffered slot also
							// gets a bound, registered decision slot.
							if (this.createAllEmptyPrefabs)
							{
								var decSlotParent = this.GetDecisionParent(slotObject);

								var decisionSlotInstance = this.decisionSlotPrefab.Instantiate(decSlotParent, name: $"DecisionSlot_{groupDecision.SlotIdx}{this.decisionSlotNamePostfix}");
								decisionSlotInstance.GetComponent<RootBinding<WaypointDecisionSlot>>().SetImmediate(groupDecision);

								if (this.slotsRegistry != null)
									this.slotsRegistry.RegisterDecisionSlot(groupDecision, decisionSlotInstance.GetComponent<RectTransform>());
							}
						}
					}

					groupRegistryBuffer.Clear();

					if (currentGroup.Count > 0)
					{
						currentSlotDefinition = this.actionGroupPrefab.Instantiate(currentGroupObject.transform);
						var decSlotParent = this.GetDecisionParent(currentSlotDefinition);

						for (int j = 0; j < currentGroup.Count; j++)
						{
							var groupDecision = currentGroup[j];

							var decisionSlotInstance = this.decisionSlotPrefab.Instantiate(decSlotParent, name: $"DecisionSlot_{groupDecision.SlotIdx}{this.decisionSlotNamePostfix}");
							decisionSlotInstance.GetComponent<RootBinding<WaypointDecisionSlot>>().SetImmediate(groupDecision);

							if (this.slotsRegistry != null)
								this.slotsRegistry.RegisterDecisionSlot(groupDecision, decisionSlotInstance.GetComponent<RectTransform>());

						}

						currentGroup.Clear();
					}
				}
			}

			// Extra Slot
			if (this.decisionHandler.ExtraSlotNeeded(this.characterBinding.Data, this.waypointBinding.Data))
			{
				// The extra slot gets its own container and uses the array's last element; its
				// action group is created even when the decision slot inside is skipped.
				currentGroupObject = this.actionsParentPrefab_ExtraSlot.Instantiate(this.transform);

				var currentSlotDefinition = this.actionGroupPrefab.Instantiate(currentGroupObject.transform);
				var decisionSlot = currentDecisions[currentDecisions.Length - 1];

				// The decision slot itself appears only when it is saved or createAllEmptyPrefabs
				// is set.
				if (decisionSlot.DecisionSaved || this.createAllEmptyPrefabs)
				{
						var decSlotParent = this.GetDecisionParent(currentSlotDefinition);

						var decisionSlotInstance = this.decisionSlotPrefab.Instantiate(decSlotParent, name: $"DecisionSlot_Extra");
						decisionSlotInstance.GetComponent<RootBinding<WaypointDecisionSlot>>().SetImmediate(decisionSlot);

					if (this.slotsRegistry != null)
						this.slotsRegistry.RegisterDecisionSlot(decisionSlot, decisionSlotInstance.GetComponent<RectTransform>());
				}
			}
			
		}

	}

	/// <summary>
	/// get the GameObject Transform where decisionSlotPrefab (or empty slot placeholder) should be instantiated
	/// </summary>
	/// <param name="parent">the parent GameObject where decisionPrefabParentName provides a name to search within for the transform</param>
	/// <returns>the transform to instantiate the decision slot into</returns>
	private Transform GetDecisionParent(GameObject parent)
	{
		// A blank name puts decision slots directly into the group object; otherwise
		// Transform.Find treats the name as a child path and returns null if it is absent.
		if (!string.IsNullOrWhiteSpace(this.decisionPrefabParentName))
			return parent.transform.Find(this.decisionPrefabParentName);

		return parent.transform;
	}

    #endregion

}
