using Xunit;

// The job tests run the game as separate host processes paced to real time, and the rule tests share the game in
// this process: one test at a time keeps each game's frames on time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
