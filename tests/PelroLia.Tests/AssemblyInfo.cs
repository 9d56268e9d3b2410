using Xunit;

// The tests share the settings file, the static interfaces and the stand-in's UDP ports.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
