// Windows Forms under Mono wants one UI at a time, and the tests share the user settings.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
