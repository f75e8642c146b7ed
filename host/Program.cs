// The host program: starts the game and reads typed commands from standard input, one a line, running frames in between.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string root = GameRunner.FindRoot();
            // The data folder comes from GAME_DATA, or else a slice-game folder under temp. Any
            // --data argument overrides both, and the last one wins.
            string data = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Path.GetTempPath(), "slice-game");
            for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--data") data = args[i + 1];
            var lines = new BlockingCollection<string>();
            // Lines are read on a separate thread so frames keep running while no input arrives.
            // The end of input marks the queue complete.
            new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
            var runner = new GameRunner { Paced = true };
            runner.Start(root, data);
            while (!runner.Quit)
            {
                string line;
                // Runs at most one command per pass and echoes it as "> line" before its output.
                if (lines.TryTake(out line))
                {
                    Console.WriteLine("> " + line);
                    Console.Write(runner.Execute(line));
                    Console.Out.Flush();
                }
                else if (lines.IsCompleted) runner.Stop();
                else runner.Frames(1);
            }
            return 0;
        }
    }
}
