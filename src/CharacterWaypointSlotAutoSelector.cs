/*
 * Keeps a decision slot binding pointed at the slot DecisionHandler rates best for the bound
 * character and waypoint. It recomputes on every service change once AwakeEx has resolved the
 * three bindings by their configured names.
 */
using System.Collections;
using ZALVETIA.Essentials;
using GALDAVIA.TacticalMode;

/// <summary>
/// Binds the best matching decision slot for the bound character and waypoint, or clears it if either is unbound
/// </summary>
public class CharacterWaypointSlotAutoSelector : InitializationBehaviour
{
	[Injected]
	private IBinding<Character> characterBinding;
    [UnityEngine.SerializeField]
    private string characterBindingName;

	[Injected]
	private IBinding<Waypoint> waypointBinding;
    [UnityEngine.SerializeField]
    private string waypointBidingName;

	[Injected]
	private RootBinding<WaypointDecisionSlot> selectedDecisionSlotBinding;
    [UnityEngine.SerializeField]
    private string selectedDecisionSlotBindingName;



    protected override IEnumerable AwakeEx()
    {
		yield return WaitAll(base.AwakeEx(), this.GetService<IBinding<Character>>(out this.characterBinding, this.characterBindingName, false, true, true), this.GetService<IBinding<Waypoint>>(out this.waypointBinding, this.waypointBidingName, false, true, true),
							this.GetService<RootBinding<WaypointDecisionSlot>>(out this.selectedDecisionSlotBinding, this.selectedDecisionSlotBindingName, false, true, false));
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();

		// If either binding is unbound, the selection is cleared rather than left on a slot from
		// an earlier pair.
		if (!this.characterBinding.IsBound || !this.waypointBinding.IsBound)
		{
			this.selectedDecisionSlotBinding.SetImmediate(null);
			return;
		}

		// The handler is read through its singleton instance, not an injected field; the result is
		// written immediately, even when it is null.
		var bestMatchingSlot = SingletonInitializationBehaviour<DecisionHandler>.instance.GetBestMatchingDecisionSlot(this.characterBinding.Data, this.waypointBinding.Data);

		this.selectedDecisionSlotBinding.SetImmediate(bestMatchingSlot);
	}
}
