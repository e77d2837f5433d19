using Xunit;

// MonoGame binds to one thread, and the engine keeps its state in static singletons
// (ManticoreEngine), so tests never run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
