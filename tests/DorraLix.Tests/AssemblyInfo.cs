using Xunit;

// The forms share one message loop and the static Navigation._ReturnCode: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
