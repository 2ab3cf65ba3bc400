// Stand-in for Rewired's input manager (plain stand-in: one player whose actions are the ones the host
// presses through ReInput.Press/SetAxis; a press lasts one frame).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public enum UpdateLoopType
    {
        Update,
        FixedUpdate,
        OnGUI
    }

    public enum InputActionEventType
    {
        AxisActive,
        AxisActiveOrJustInactive
    }

    public static class ReInput
    {
        private static readonly Player player = new Player();

        static ReInput()
        {
            FrameLoop.FrameEnded += player.EndFrame;
        }

        /// <summary>
        /// Always true in this stub; in Rewired it stays false until the input manager has
        /// initialized.
        /// </summary>
        public static bool isReady => true;

        public static PlayerHelper players { get; } = new PlayerHelper();

        public static ControllerHelper controllers { get; } = new ControllerHelper();

        /// <summary>
        /// Host input: the action is down during the next frame and up during the one after.
        /// </summary>
        public static void Press(string actionName) => player.Press(actionName);

        /// <summary>
        /// Host input: the axis keeps this value until it is set again.
        /// </summary>
        public static void SetAxis(string actionName, float value) => player.SetAxis(actionName, value);

        public class PlayerHelper
        {
            public Player GetPlayer(int playerId) => playerId == 0 ? player : null;
        }

        public class ControllerHelper
        {
            public Keyboard Keyboard { get; } = new Keyboard();
        }
    }

    public class Keyboard
    {
        // Keys come from the engine stand-in's keyboard input.
        public bool GetKeyDown(KeyCode keyCode) => Input.GetKeyDown(keyCode);
    }

    public class Player
    {
        private readonly object locker = new object();
        private readonly HashSet<string> down = new HashSet<string>();
        private readonly HashSet<string> up = new HashSet<string>();
        private readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private readonly Dictionary<string, float> lastAxes = new Dictionary<string, float>();
        private readonly List<(Action<InputActionEventData> callback, InputActionEventType type, string action)> delegates = new();

        public bool GetButtonDown(string actionName)
        {
            lock (locker) return down.Contains(actionName);
        }

        /// <summary>
        /// Same as GetButtonDown here, so it is true only in the frame after a Press; in Rewired
        /// GetButton stays true for as long as the button is held.
        /// </summary>
        public bool GetButton(string actionName) => GetButtonDown(actionName);

        public bool GetButtonUp(string actionName)
        {
            lock (locker) return up.Contains(actionName);
        }

        public bool GetAnyButtonDown()
        {
            lock (locker) return down.Count > 0;
        }

        public float GetAxis(string actionName)
        {
            lock (locker) return axes.TryGetValue(actionName, out var value) ? value : 0f;
        }

        /// <summary>
        /// updateLoop is ignored: callbacks run from EndFrame at the end of each frame, not in the
        /// chosen Unity update loop as in Rewired.
        /// </summary>
        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType, string actionName)
        {
            lock (locker) delegates.Add((callback, eventType, actionName));
        }

        public void RemoveInputEventDelegate(Action<InputActionEventData> callback)
        {
            lock (locker) delegates.RemoveAll(entry => entry.callback == callback);
        }

        internal void Press(string actionName)
        {
            lock (locker) down.Add(actionName);
        }

        internal void SetAxis(string actionName, float value)
        {
            lock (locker) axes[actionName] = value;
        }

        internal void EndFrame()
        {
            (Action<InputActionEventData>, InputActionEventData)[] calls;
            lock (locker)
            {
                calls = delegates
                    .Select(entry => (entry.callback, value: GetAxis(entry.action), last: lastAxes.TryGetValue(entry.action, out var last) ? last : 0f, entry.type))
                    .Where(call => call.value != 0f || call.type == InputActionEventType.AxisActiveOrJustInactive && call.last != 0f)
                    .Select(call => (call.callback, new InputActionEventData(call.value)))
                    .ToArray();
                foreach (var pair in axes)
                {
                    lastAxes[pair.Key] = pair.Value;
                }
                up.Clear();
                up.UnionWith(down);
                down.Clear();
            }
            foreach (var (callback, data) in calls)
            {
                callback(data);
            }
        }
    }

    public readonly struct InputActionEventData
    {
        private readonly float axis;

        public InputActionEventData(float axis) => this.axis = axis;

        public float GetAxis() => axis;
    }
}
