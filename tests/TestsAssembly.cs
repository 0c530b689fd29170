// The program keeps its state in static members and relative data folders: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
