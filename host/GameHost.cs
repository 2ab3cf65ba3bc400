using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Plays the engine's part: registers the scene builders, starts the first scene and runs the
    /// frame loop; console commands act on the running game.
    /// </summary>
    public class GameHost
    {
        public const float FrameSeconds = 1f / 60f;

        private readonly Dictionary<string, Action<string[]>> commands;

        public GameHost(string dataFolder)
        {
            FrameLoop.Reset();
            UnityEngine.SceneManagement.SceneManager.Reset();
            FrameLoop.Install();
            if (dataFolder != null)
            {
                Application.SetDataFolder(dataFolder);
            }
            Application.QuitRequested = false;
            commands = new Dictionary<string, Action<string[]>>
            {
                ["screen"] = _ => Console.Out.Write(Screen()),
                ["wait"] = args => Wait(float.Parse(args[0], CultureInfo.InvariantCulture)),
                ["quit"] = _ => Application.Quit()
            };
        }

        /// <summary>
        /// True when the engine's clock steps by FrameSeconds per frame without waiting (tests);
        /// otherwise frames follow the real clock.
        /// </summary>
        public bool FixedStep { get; set; }

        public bool Quit => Application.QuitRequested;

        public void Frame()
        {
            FrameLoop.Step(FrameSeconds);
            if (!FixedStep)
            {
                Thread.Sleep(TimeSpan.FromSeconds(FrameSeconds));
            }
        }

        public void Wait(float seconds)
        {
            var end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end && !Quit)
            {
                Frame();
            }
        }

        /// <summary>
        /// Runs one console line; an unknown command or a failing one prints its error.
        /// </summary>
        public void Execute(string line)
        {
            var parts = line.Trim().Split(' ', 2);
            if (parts[0].Length == 0)
            {
                return;
            }
            if (!commands.TryGetValue(parts[0], out var command))
            {
                Console.Out.WriteLine("unknown command: " + parts[0]);
                return;
            }
            try
            {
                command(parts.Length > 1 ? parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0]);
            }
            catch (Exception e)
            {
                Console.Out.WriteLine($"{parts[0]} failed: {e.Message}");
            }
        }

        /// <summary>
        /// Each active object, by its hierarchy path.
        /// </summary>
        public string Screen()
        {
            var lines = GameObject.FindObjectsOfType<Transform>()
                .Select(Path)
                .OrderBy(path => path, StringComparer.Ordinal);
            return string.Join(Environment.NewLine, lines) + Environment.NewLine;
        }

        public static string Path(Transform transform)
        {
            return transform.parent == null ? transform.name : Path(transform.parent) + "/" + transform.name;
        }
    }
}
