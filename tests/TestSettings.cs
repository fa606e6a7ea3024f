using Xunit;

// The tests share UDP ports, a serial link and the window's display: one test runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
