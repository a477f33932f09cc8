using Xunit;

// The add-in's configuration, tracker and caches are process-wide singletons: test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
