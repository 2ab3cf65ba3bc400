using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Starts the game and reads console commands, one a line, until `quit` or end of input.
        /// `--data DIR` sets the data folder (else HOST_DATA_DIR, else a temp folder); `--fixed`
        /// steps the engine's clock by a fixed amount per frame without waiting.
        /// </summary>
        public static void Main(string[] args)
        {
            var dataIndex = Array.IndexOf(args, "--data");
            var host = new GameHost(dataIndex >= 0 && dataIndex + 1 < args.Length ? args[dataIndex + 1] : null)
            {
                FixedStep = Array.IndexOf(args, "--fixed") >= 0
            };
            host.Start();
            var input = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    input.Add(line);
                }
                input.Add("quit");
            })
            {
                IsBackground = true
            };
            reader.Start();

            while (!host.Quit)
            {
                while (input.TryTake(out var line))
                {
                    Console.Out.WriteLine("> " + line);
                    host.Execute(line);
                }
                host.Frame();
            }
        }
    }
}
