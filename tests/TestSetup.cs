// The engine stand-in, GalraLin and the game keep process-wide state: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
