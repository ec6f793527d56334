namespace ZALVETIA.GameSDK.ConsistentPhysics
{
    /// <summary>
    /// Marks a component whose physics state is logged in detail when checksums are compared.
    /// </summary>
    public interface IDetailedPhysicsChecksumLog
    {
    }
}
