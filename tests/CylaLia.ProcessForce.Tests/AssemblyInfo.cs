using Xunit;

// The tests share process-wide state (the DI connection setting and the framework's connection
// holder), so their classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
