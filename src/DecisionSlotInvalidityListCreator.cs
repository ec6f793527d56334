/*
 * Shows one prefab instance per entry of a dictionary that maps slots to validities, and rebuilds
 * on every service change. Each instance receives the entry's validity and slot through its two
 * root bindings. InstanceCount is then set to the dictionary size before listeners are notified.
 */
using ZALVETIA.Essentials;
using System.Collections;
using System.Collections.Generic;
using static DecisionHandler;

public class DecisionSlotInvalidityListCreator : InitializationBehaviour, IListCreator
{
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject prefab;

	[Injected]
	private IBinding<Dictionary<GALDAVIA.TacticalMode.WaypointDecisionSlot, DecisionValidity>> invaliditiesBinding;
	[UnityEngine.SerializeField]
	private string invaliditiesBindingName;

	public int InstanceCount { get; private set; }

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(),
			this.GetService<IBinding<Dictionary<GALDAVIA.TacticalMode.WaypointDecisionSlot, DecisionValidity>>>(out this.invaliditiesBinding, this.invaliditiesBindingName, false, true, true));
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		this.Recreate();
	}

	private void Recreate()
	{
		// Clearing first stops instances from piling up across rebuilds.
		this.transform.DestroyChildrenImmediate();

		using (var unlock = Initializer.Lock())
		{
			foreach (var kvp in this.invaliditiesBinding.Data)
			{
				var instance = this.prefab.Instantiate(this.transform);

				instance.GetComponent<RootBinding<DecisionValidity>>().SetImmediate(kvp.Value);
				instance.GetComponent<RootBinding<GALDAVIA.TacticalMode.WaypointDecisionSlot>>().SetImmediate(kvp.Key);
			}
		}
		// The count is kept and told, so count visibilities follow the list.
		this.InstanceCount = this.invaliditiesBinding.Data.Count;
		this.SetChanged();
	}
}
