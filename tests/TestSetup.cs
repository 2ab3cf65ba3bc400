using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts each test on a fresh engine with an empty data folder, stepping the clock without
    /// waiting. The folder's path stays the same in the process, as the engine's does.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "host-test-" + Environment.ProcessId);
        protected readonly GameHost Host;

        protected EngineTest()
        {
            Empty();
            Host = new GameHost(DataFolder) { FixedStep = true };
        }

        public void Dispose()
        {
            UnityEngine.FrameLoop.Reset();
            Empty();
        }

        /// <summary>
        /// Runs frames until the condition holds; work that waits on the real clock (Task.Delay)
        /// gets up to the given real seconds.
        /// </summary>
        protected void Until(Func<bool> condition, double seconds = 15)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out; screen:\n" + Host.Screen());
                Host.Frame();
                Thread.Sleep(1);
            }
        }

        protected void UntilShown(string text, double seconds = 15) => Until(() => Host.Screen().Contains(text), seconds);

        private static void Empty()
        {
            if (Directory.Exists(DataFolder))
            {
                Directory.Delete(DataFolder, true);
            }
            Directory.CreateDirectory(DataFolder);
        }
    }
}
