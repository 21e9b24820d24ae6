using Xunit;

// The logger, the options, the data store and the discovered devices are one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
