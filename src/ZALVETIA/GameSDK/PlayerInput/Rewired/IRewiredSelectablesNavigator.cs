namespace ZALVETIA.GameSDK.PlayerInput.Rewired
{
/// <summary>
/// Moves the controller selection between the RewiredSelectables registered with it.
/// </summary>
public interface IRewiredSelectablesNavigator
{
	RewiredSelectable SelectedSelectable { get; }

	void Register(RewiredSelectable selectable);

	void Unregister(RewiredSelectable selectable);
}
}
