using Xunit;

// The engine stand-in and FApp are global state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
