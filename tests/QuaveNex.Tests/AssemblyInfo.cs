// The code keeps static state (the core model singleton, the active document, the event handler),
// so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
