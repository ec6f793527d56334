namespace ZALVETIA.Snapshots
{
    /// <summary>
    /// The base interface of class for Components supporting SnapshotSystem
    /// </summary>
    public interface ISnapshotComponent
    {
        /// <summary>
        /// Called before every recording, never before a restore.
        /// </summary>
        void BeforeSnapshot();
    }
}
