using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the host program as a player would, in its own process with its own data folder, and
    /// feeds it console lines; the engine's clock steps without waiting (--fixed).
    /// </summary>
    public sealed class HostProcess : IDisposable
    {
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "host-job-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs the console lines, then quits, and returns everything the host printed.
        /// </summary>
        public string Play(params string[] lines)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            start.ArgumentList.Add("--data");
            start.ArgumentList.Add(DataFolder);
            start.ArgumentList.Add("--fixed");
            using var process = Process.Start(start);
            var error = process.StandardError.ReadToEndAsync();
            foreach (var line in lines)
            {
                process.StandardInput.WriteLine(line);
            }
            process.StandardInput.WriteLine("quit");
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEndAsync();
            Assert.True(process.WaitForExit(180_000), "the host did not quit");
            var text = output.Result + error.Result;
            Assert.DoesNotContain("until timed out", text);
            return text;
        }

        public string ReadData(string file) => File.ReadAllText(Path.Combine(DataFolder, file));

        public void Dispose()
        {
            if (Directory.Exists(DataFolder))
            {
                Directory.Delete(DataFolder, true);
            }
        }
    }
}
