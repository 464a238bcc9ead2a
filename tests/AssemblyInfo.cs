// The stand-in engine is static: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
