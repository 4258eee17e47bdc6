using Xunit;

// The engine stand-in's scene, clock and singletons are global: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
