// The game and its stand-in hold global state (scenes, time, preferences), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
