using System.Collections.Generic;
using Rewired;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Input
{
    /// <summary>
    /// Input of the first Rewired player. An action given a key with SetButtonKeyCode reads that
    /// keyboard key instead of its mapped buttons.
    /// </summary>
    public static class RewiredController
    {
        private static readonly Dictionary<string, KeyCode> keyCodes = new Dictionary<string, KeyCode>();

        private static Player Player => ReInput.isReady ? ReInput.players.GetPlayer(0) : null;

        public static bool GetButtonDown(string action)
        {
            if (keyCodes.TryGetValue(action, out var keyCode))
            {
                return GetKeyDown(keyCode);
            }

            return Player?.GetButtonDown(action) ?? false;
        }

        public static bool GetButtonUp(string action) => Player?.GetButtonUp(action) ?? false;

        public static bool GetAnyButtonDown() => Player?.GetAnyButtonDown() ?? false;

        public static bool GetKeyDown(KeyCode keyCode) => ReInput.isReady && ReInput.controllers.Keyboard.GetKeyDown(keyCode);

        public static void SetButtonKeyCode(string action, KeyCode keyCode) => keyCodes[action] = keyCode;
    }
}
