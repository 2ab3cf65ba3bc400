// Stand-in for UnityEngine.Input (plain stand-in: no device; a key reads as pressed only on the frame
// the host presses it through Input.Press).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly Dictionary<KeyCode, int> Pressed = new();

        /// <summary>
        /// Host only: presses a key for the next frame (down, held and released in that frame).
        /// </summary>
        public static void Press(KeyCode key) => Pressed[key] = Time.frameCount + 1;

        public static bool GetKey(KeyCode key) => IsPressed(key);

        public static bool GetKeyDown(KeyCode key) => IsPressed(key);

        public static bool GetKeyUp(KeyCode key) => IsPressed(key);

        private static bool IsPressed(KeyCode key) => key != KeyCode.None && Pressed.TryGetValue(key, out var frame) && frame == Time.frameCount;
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        LeftShift = 304,
        LeftControl = 306,
        Mouse0 = 323,
        Mouse1 = 324
    }
}
