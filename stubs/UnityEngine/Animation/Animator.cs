// Stand-in for UnityEngine.Animator (plain stand-in: plays nothing, but remembers its parameters,
// triggers (read back with GetBool, as the engine does) and the last state it was told to play).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> parameters = new();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }

        /// <summary>
        /// The state last passed to Play (for the host and tests).
        /// </summary>
        public string PlayedState { get; private set; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id) => parameters[id] = true;

        public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;

        public bool GetBool(string name) => parameters.TryGetValue(StringToHash(name), out var value) && value is true;

        public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;

        /// <summary>
        /// Reads an integer parameter (for the host and tests).
        /// </summary>
        public int GetInteger(string name) => parameters.TryGetValue(StringToHash(name), out var value) && value is int number ? number : 0;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => PlayedState = stateName;
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class Avatar : Object
    {
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate,
        CullUpdateTransforms,
        CullCompletely
    }
}
