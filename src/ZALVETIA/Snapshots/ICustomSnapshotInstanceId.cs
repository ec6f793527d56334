namespace ZALVETIA.Snapshots
{
    /// <summary>
    /// Interface to define a custom InstanceID for the snapshot system.
    /// </summary>
    public interface ICustomSnapshotInstanceId
    {
        /// <summary>
        /// Must be unique among recorded components, or their stored values mix.
        /// </summary>
        int InstanceID { get; }
    }
}
