// The engine stand-in is global state (scene, time, input): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
