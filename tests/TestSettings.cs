using Xunit;

// Several tests start Mono's HttpRuntime, which swaps the process's configuration system for a
// moment, and others set process-wide state (SBO_DATA_DIR, B1ClientRegistry): run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
