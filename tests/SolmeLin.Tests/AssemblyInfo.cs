using Xunit;

// The stand-in PLC and the cross-compiler tests share the machine; running classes one after another keeps their timeouts honest.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
