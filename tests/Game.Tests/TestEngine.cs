using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The engine set-up shared by the tests that call the game's code in this process. EngineHost.Init may be called
    // again, but each call moves PlayerPrefs to a new folder and makes the calling thread the main thread, so the tests
    // call it once, here, and those tests join the "Engine" collection, which runs them one at a time.
    public static class TestEngine
    {
        static readonly object s_Lock = new object();
        static bool s_Ready;

        // Sets the engine up once per process and starts each test with empty PlayerPrefs.
        public static void Init()
        {
            lock (s_Lock)
            {
                if (!s_Ready)
                {
                    EngineHost.Init(GameRunner.FindRoot(), Path.Combine(Path.GetTempPath(), "slice-rules-" + Guid.NewGuid().ToString("N")));
                    s_Ready = true;
                }
                PlayerPrefs.DeleteAll();
            }
        }
    }

    [CollectionDefinition("Engine")]
    public class EngineCollection { }
}
