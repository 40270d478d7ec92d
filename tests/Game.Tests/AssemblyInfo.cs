using Xunit;

// The engine stand-in and the AMF global headers are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
