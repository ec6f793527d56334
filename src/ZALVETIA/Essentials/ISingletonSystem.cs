namespace ZALVETIA.Essentials
{
    /// <summary>
    /// The states of a system. Spellings of one meaning share a value, so every system's waits and
    /// switches agree.
    /// </summary>
    public enum SystemState
    {
        Undefined,
        NotInitialized,
        Uninitialized = NotInitialized,
        Disabled = NotInitialized,
        Initializing,
        Initialising = Initializing,
        InitializationPending = Initializing,
        Initialized,
        Initialised = Initialized,
        Operational = Initialized,
        Active,
        DeInitializing,
        DeInitialising = DeInitializing,
        DeinitializationPending = DeInitializing,
        ShuttingDown = DeInitializing,
        Unavailable,
        UnInitializable,
        FatalError
    }

    /// <summary>
    /// A system with an initialization state, e.g. the file system or the gamer network.
    /// </summary>
    public interface ISingletonSystem
    {
        SystemState State { get; }

        void Initialize();

        void DeInitialize();
    }
}
