using System;
using System.IO;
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
