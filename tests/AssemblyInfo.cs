using Xunit;

// Mono's Windows Forms serves every thread through one display connection, so the tests that make
// controls run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
