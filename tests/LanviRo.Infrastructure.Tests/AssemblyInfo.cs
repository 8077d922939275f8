using Xunit;

// Test classes run one after another: Mono on this machine has failed to load xunit's assertions
// ("Method has zero rva") when several test threads load them at the same moment.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
