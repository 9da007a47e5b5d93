// The engine stand-in is one per process (static Time, Input, scene): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
