using Xunit;

// The game's systems are static and run on one frame loop, as in the engine: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
