// ClientManager keeps static state (the started contexts, the worker threads' names), as one
// browser's client does, so the tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
