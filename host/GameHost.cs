/*
 * Drives the game from outside. The constructor resets the frame loop, the scene manager, the quit
 * flag and the network server, then registers the scene builders and the console commands. Start
 * runs the launch initializers around the first scene. Frame steps the loop by one sixtieth of a
 * second, and Wait, Until and Execute call it repeatedly. Commands find objects by hierarchy path
 * and call their handlers directly, and Screen prints what is visible so that a script can check
 * the result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Plays the engine's part: registers the scene builders, starts the first scene and runs the
    /// frame loop; console commands act on the running game as a player's input would.
    /// </summary>
    public class GameHost
    {
        /// <summary>
        /// One frame of engine time, 1/60 s, so one second of Wait takes about 60 frames.
        /// </summary>
        public const float FrameSeconds = 1f / 60f;

        private readonly Dictionary<string, Action<string[]>> commands;

        public GameHost(string dataFolder)
        {
            // Static loop and scene state is reset before anything registers, so a host created
            // after another in the same process starts without the earlier one's state.
            FrameLoop.Reset();
            SceneManager.Reset();
            if (dataFolder != null)
            {
                Application.SetDataFolder(dataFolder);
            }
            // Clears any quit left by an earlier run; otherwise Wait and Until would stop at once.
            Application.QuitRequested = false;
            global::Photon.Pun.PhotonNetwork.ResetServer();
            Scenes.Register();
            // Each handler receives the words after the command name, and missing words throw
            // IndexOutOfRangeException, which Execute prints. Multi-word arguments are rejoined
            // with single spaces. drag converts its seconds to frames with a minimum of one, so a
            // duration under one frame still drags once, and its fifth word becomes a Wait that
            // runs before the pointer lifts. toggle flips the current state.
            commands = new Dictionary<string, Action<string[]>>
            {
                ["screen"] = _ => Console.Out.Write(Screen()),
                ["click"] = args => Click(string.Join(" ", args)),
                ["type"] = args => Type(args[0], string.Join(" ", args.Skip(1))),
                ["toggle"] = args => Find<Toggle>(args[0]).isOn = !Find<Toggle>(args[0]).isOn,
                ["slide"] = args => Find<Slider>(args[0]).value = Number(args[1]),
                ["select"] = args => Select(args[0], int.Parse(args[1], CultureInfo.InvariantCulture)),
                ["drag"] = args => Drag(args[0], Number(args[1]), Number(args[2]), args.Length > 3 ? Math.Max(1, (int)(Number(args[3]) / FrameSeconds)) : 1, Frame, () => Wait(args.Length > 4 ? Number(args[4]) : 0)),
                ["spin"] = args => Spin(args[0], Number(args[1]), Number(args[2])),
                ["press"] = args => Press(args[0]),
                ["wait"] = args => Wait(Number(args[0])),
                ["until"] = args => Until(string.Join(" ", args)),
                ["load"] = args => SceneManager.Load(args[0], LoadSceneMode.Single),
                ["quit"] = _ => Application.Quit()
            };
        }

        /// <summary>
        /// True when the engine's clock steps by FrameSeconds per frame without waiting (tests);
        /// otherwise frames follow the real clock.
        /// </summary>
        public bool FixedStep { get; set; }

        public bool Quit => Application.QuitRequested;

        /// <summary>
        /// Loads the first scene, as a player's device does at launch.
        /// </summary>
        public void Start()
        {
            // Follows the engine's launch order: BeforeSceneLoad initializers, then the first
            // scene, then AfterSceneLoad initializers. Everything runs inside Run, so any awaits
            // they start resume on the frame loop.
            Run(() =>
            {
                RunOnLoadMethods(RuntimeInitializeLoadType.BeforeSceneLoad);
                SceneManager.Load(Scenes.First, LoadSceneMode.Single);
                RunOnLoadMethods(RuntimeInitializeLoadType.AfterSceneLoad);
            });
        }

        /// <summary>
        /// The game's [RuntimeInitializeOnLoadMethod] methods of that load type, as the engine
        /// calls them at launch.
        /// </summary>
        private static void RunOnLoadMethods(RuntimeInitializeLoadType loadType)
        {
            // Scans every type in the game's assembly for static methods of any visibility that
            // carry the attribute with this load type. Each runs with no arguments, and an
            // exception escapes wrapped in TargetInvocationException and stops the rest.
            var methods = typeof(ElteVan.Mimicry.Game.GameManager).Assembly.GetTypes()
                .SelectMany(type => type.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                .Where(method => method.GetCustomAttributes(typeof(RuntimeInitializeOnLoadMethodAttribute), false)
                    .Cast<RuntimeInitializeOnLoadMethodAttribute>().Any(attribute => attribute.LoadType == loadType));
            foreach (var method in methods)
            {
                method.Invoke(null, null);
            }
        }

        /// <summary>
        /// Runs game code on the loop: `await`s inside it resume in later frames, on this thread.
        /// </summary>
        public void Run(Action action)
        {
            // The previous context is restored in finally, so the caller's context comes back even
            // when the action throws.
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(FrameLoop.Context);
            try
            {
                action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        public void Frame()
        {
            // With FixedStep the loop advances at full speed; otherwise each frame also sleeps
            // 1/60 s of real time, which gives a little under sixty frames a second.
            Run(() => FrameLoop.Step(FrameSeconds));
            if (!FixedStep)
            {
                Thread.Sleep(TimeSpan.FromSeconds(FrameSeconds));
            }
        }

        public void Wait(float seconds)
        {
            // Measured on the engine's unscaled clock, so time scale does not stretch it. A zero
            // or negative wait runs no frame, and a quit ends the wait early.
            var end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end && !Quit)
            {
                Frame();
            }
        }

        /// <summary>
        /// Runs frames until the screen shows the text, for at most UntilSeconds of real time
        /// (work that waits on the real clock keeps its pace when frames do not wait).
        /// </summary>
        public void Until(string text)
        {
            // The limit is kept on a Stopwatch rather than engine time, because under FixedStep
            // thousands of frames can pass in one real second. A timeout only prints a line, and
            // the next command still runs.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!Screen().Contains(text))
            {
                if (clock.Elapsed.TotalSeconds > UntilSeconds || Quit)
                {
                    Console.Out.WriteLine("until timed out: " + text);
                    return;
                }
                Frame();
                // Under FixedStep, the 1 ms sleep lets work paced by the real clock advance
                // between frames.
                if (FixedStep)
                {
                    Thread.Sleep(1);
                }
            }
        }

        public double UntilSeconds { get; set; } = 60;

        /// <summary>
        /// Runs one console line; an unknown command or a failing one prints its error.
        /// </summary>
        public void Execute(string line)
        {
            // RemoveEmptyEntries collapses repeated spaces, so "type Name Bob  Smith" types "Bob
            // Smith" into Name; a blank line does nothing.
            var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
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
                // The frame after the command lets the game react before the next line. Both calls
                // are inside the try, so a failure in either is printed as the command's failure
                // and the host keeps going.
                Run(() => command(parts.Skip(1).ToArray()));
                Frame();
            }
            catch (Exception e)
            {
                Console.Out.WriteLine($"{parts[0]} failed: {e.Message}");
            }
        }

        /// <summary>
        /// Each active object that shows something: its path, its text, and the state of buttons,
        /// toggles, sliders, dropdowns and input fields.
        /// </summary>
        public string Screen()
        {
            var text = new StringBuilder();
            // Sorting by Order lists objects in hierarchy order, parents before children, so the
            // output is stable from run to run whatever order FindObjectsOfType returns.
            foreach (var transform in GameObject.FindObjectsOfType<Transform>().OrderBy(Order, StringComparer.Ordinal))
            {
                var shown = Describe(transform.gameObject);
                if (shown.Length > 0)
                {
                    text.Append(Path(transform)).Append(shown).AppendLine();
                }
            }
            return text.ToString();
        }

        private static string Order(Transform transform)
        {
            // Builds the sort key from sibling indices padded to four digits. A root named Canvas
            // at index 2 gives 0002Canvas, and its child at index 1 gives 0002Canvas/0001, which
            // sorts after its parent and before 0002Canvas/0010 under ordinal comparison.
            return transform.parent == null ? transform.GetSiblingIndex().ToString("D4") + transform.name : Order(transform.parent) + "/" + transform.GetSiblingIndex().ToString("D4");
        }

        private static string Describe(GameObject go)
        {
            var parts = new List<string>();
            foreach (var component in go.GetComponents<Component>())
            {
                // Each component takes only the first case that fits, and the when guards skip
                // blank labels, so a component adds at most one part and empty text adds none.
                switch (component)
                {
                    case TMP_InputField field:
                        parts.Add($"[input \"{field.text}\"]");
                        break;
                    case InputField field:
                        parts.Add($"[input \"{field.text}\"]");
                        break;
                    case TMP_Text label when !string.IsNullOrEmpty(label.text):
                        parts.Add($"\"{label.text}\"");
                        break;
                    case Text label when !string.IsNullOrEmpty(label.text):
                        parts.Add($"\"{label.text}\"");
                        break;
                    case Button button:
                        parts.Add(button.interactable ? "[button]" : "[button, disabled]");
                        break;
                    case Toggle toggle:
                        parts.Add(toggle.isOn ? "[toggle on]" : "[toggle off]");
                        break;
                    case Slider slider:
                        parts.Add($"[slider {slider.value.ToString(CultureInfo.InvariantCulture)}]");
                        break;
                    case TMP_Dropdown dropdown:
                        parts.Add($"[dropdown {dropdown.value}]");
                        break;
                    case Dropdown dropdown:
                        // The bounds check keeps an out-of-range value from throwing; the option
                        // text is shown only when that option exists.
                        parts.Add(dropdown.value < dropdown.options.Count ? $"[dropdown {dropdown.value} \"{dropdown.options[dropdown.value].text}\"]" : $"[dropdown {dropdown.value}]");
                        break;
                    case ElteVan.Mimicry.Character.Skins.Items.SkinBase:
                        parts.Add("[worn]");
                        break;
                }
            }
            // The leading space separates the parts from the path that Screen writes before them;
            // an empty result makes Screen skip the object.
            return parts.Count == 0 ? "" : " " + string.Join(" ", parts);
        }

        public static string Path(Transform transform)
        {
            return transform.parent == null ? transform.name : Path(transform.parent) + "/" + transform.name;
        }

        /// <summary>
        /// The first active object whose hierarchy path ends with the given path.
        /// </summary>
        public static GameObject Find(string path)
        {
            // Prefixing both sides with a slash makes a match end on whole names: Menu/Play
            // matches Canvas/Menu/Play, but Play does not match Canvas/Menu/Replay. Among several
            // matches, the first in hierarchy order wins.
            var found = GameObject.FindObjectsOfType<Transform>()
                .OrderBy(Order, StringComparer.Ordinal)
                .FirstOrDefault(t => ("/" + Path(t)).EndsWith("/" + path.TrimStart('/'), StringComparison.Ordinal));
            return found != null ? found.gameObject : throw new ArgumentException("no active object at " + path);
        }

        public static T Find<T>(string path)
        {
            var component = Find(path).GetComponent<T>();
            // Throws when the object exists but lacks the component, so a command fails with a
            // readable message.
            return component != null ? component : throw new ArgumentException($"no {typeof(T).Name} at {path}");
        }

        /// <summary>
        /// The pointer sits at the target's transform position, and its press camera is the first
        /// Camera found on the target or its parents.
        /// </summary>
        private static PointerEventData Pointer(GameObject target) => new PointerEventData(EventSystem.current) { position = target.transform.position, pressEventCamera = target.GetComponentInParent<Camera>() };

        public static void Click(string path)
        {
            var target = Find(path);
            var pointer = Pointer(target);
            // Calls follow a real tap's order (down, up, click) and go only to components on the
            // target itself, not its parents.
            foreach (var handler in target.GetComponents<IPointerDownHandler>())
            {
                handler.OnPointerDown(pointer);
            }
            foreach (var handler in target.GetComponents<IPointerUpHandler>())
            {
                handler.OnPointerUp(pointer);
            }
            foreach (var handler in target.GetComponents<IPointerClickHandler>())
            {
                handler.OnPointerClick(pointer);
            }
        }

        public static void Type(string path, string text)
        {
            var target = Find(path);
            // A TMP_InputField gets end-edit and then submit. A plain InputField gets only
            // end-edit, and Find<InputField> throws when the object has neither.
            if (target.GetComponent<TMP_InputField>() is { } tmp)
            {
                tmp.text = text;
                tmp.onEndEdit.Invoke(text);
                tmp.onSubmit.Invoke(text);
                return;
            }
            var field = Find<InputField>(path);
            field.text = text;
            field.onEndEdit.Invoke(text);
        }

        private static void Select(string path, int index)
        {
            var target = Find(path);
            if (target.GetComponent<TMP_Dropdown>() is { } tmp)
            {
                tmp.value = index;
                return;
            }
            Find<Dropdown>(path).value = index;
        }

        /// <summary>
        /// Drags over the given number of frames (e.g. "drag PATH dx dy seconds"), the pointer moving evenly,
        /// then holds it there while `hold` runs (the fifth argument: seconds) before lifting it.
        /// </summary>
        public static void Drag(string path, float dx, float dy, int frames = 1, Action frame = null, Action hold = null)
        {
            var target = Find(path);
            var pointer = Pointer(target);
            foreach (var handler in target.GetComponents<IPointerDownHandler>())
            {
                handler.OnPointerDown(pointer);
            }
            foreach (var handler in target.GetComponents<IBeginDragHandler>())
            {
                handler.OnBeginDrag(pointer);
            }
            // The first step is sent at once and each later step waits one frame first, so three
            // steps span two frames; frame must be given whenever frames is above one.
            for (var i = 0; i < frames; i++)
            {
                if (i > 0)
                {
                    frame();
                }
                // Each step moves an equal share: dx 100 over 4 frames moves 25 per step and ends
                // 100 from the start.
                pointer.delta = new Vector2(dx, dy) / frames;
                pointer.position += pointer.delta;
                foreach (var handler in target.GetComponents<IDragHandler>())
                {
                    handler.OnDrag(pointer);
                }
            }
            // Hold runs with the pointer still down, before end-drag and pointer-up, so the game
            // sees a held finger for that time.
            hold?.Invoke();
            foreach (var handler in target.GetComponents<IEndDragHandler>())
            {
                handler.OnEndDrag(pointer);
            }
            foreach (var handler in target.GetComponents<IPointerUpHandler>())
            {
                handler.OnPointerUp(pointer);
            }
        }

        /// <summary>
        /// Holds the pointer on the object and circles it around the object's centre by the degrees
        /// (clockwise when positive) over the seconds, one step a frame, then lifts it.
        /// </summary>
        private void Spin(string path, float degrees, float seconds)
        {
            var target = Find(path);
            var pointer = Pointer(target);
            // The pointer starts 10 units right of the centre and stays on a circle of radius 10.
            // Only pointer-down, a drag each frame and pointer-up are sent, with no begin-drag or
            // end-drag.
            var centre = pointer.position;
            pointer.position = centre + new Vector2(10, 0);
            foreach (var handler in target.GetComponents<IPointerDownHandler>())
            {
                handler.OnPointerDown(pointer);
            }
            // Seconds are rounded to whole frames with a minimum of one, and every step ends with
            // a Frame.
            var frames = Math.Max(1, (int)Math.Round(seconds / FrameSeconds));
            for (var i = 1; i <= frames; i++)
            {
                // The angle is negated so that positive degrees turn clockwise with y pointing up:
                // 90 degrees ends at -90°, which is the centre plus (0, -10).
                var angle = -degrees * i / frames * Mathf.Deg2Rad;
                pointer.position = centre + 10 * new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
                foreach (var handler in target.GetComponents<IDragHandler>())
                {
                    handler.OnDrag(pointer);
                }
                Frame();
            }
            foreach (var handler in target.GetComponents<IPointerUpHandler>())
            {
                handler.OnPointerUp(pointer);
            }
        }

        /// <summary>
        /// An input action for one frame; a key name (e.g. Escape) presses that key too.
        /// </summary>
        public static void Press(string action)
        {
            // The action always goes to the input system. Enum.TryParse is case-sensitive here, so
            // "Escape" also presses the key, while "escape" does not.
            Rewired.ReInput.Press(action);
            if (Enum.TryParse<KeyCode>(action, out var key))
            {
                Input.Press(key);
            }
        }

        /// <summary>
        /// Parses with the invariant culture, so a dot is the decimal separator on every system
        /// locale.
        /// </summary>
        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
    }
}
