using Xunit;

// WinForms windows under Mono and the loopback servers run one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
