using Xunit;

// Tests share process-wide state (SystemContext.User, the cloud addresses WebApiClient reads once,
// the cloud stand-in's port), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
