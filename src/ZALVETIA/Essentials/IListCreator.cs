namespace ZALVETIA.Essentials
{
    /// <summary>
    /// A behaviour that creates a list of instances (e.g. one UI entry per item); tells how many it created.
    /// </summary>
    public interface IListCreator
    {
        int InstanceCount { get; }
    }
}
