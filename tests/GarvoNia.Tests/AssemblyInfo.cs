using Xunit;

// The tests share the simulator's TCP ports and the one Windows Forms thread.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
