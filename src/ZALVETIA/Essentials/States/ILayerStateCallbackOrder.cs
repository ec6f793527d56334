namespace ZALVETIA.Essentials.States
{
/// <summary>
/// Implemented by listeners of StateManager.LayerStateChanged that must run in a given order; lower
/// orders run first, listeners without it run at -1.
/// </summary>
public interface ILayerStateCallbackOrder
{
	int LayerStateCallbackOrder { get; }
}
}
