// Stand-in for UnityEngine.Animator (plain stand-in: plays nothing, but remembers its parameters,
// triggers and the last state it was told to play).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> parameters = new();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public float speed { get; set; } = 1f;

        /// <summary>
        /// The state last passed to Play (host and tests may read it).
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

        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));

        public void ResetTrigger(int id) => parameters[id] = false;

        public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;

        public void SetBool(int id, bool value) => parameters[id] = value;

        public bool GetBool(string name) => GetBool(StringToHash(name));

        public bool GetBool(int id) => Get(id, false);

        public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;

        public void SetInteger(int id, int value) => parameters[id] = value;

        public int GetInteger(string name) => GetInteger(StringToHash(name));

        public int GetInteger(int id) => Get(id, 0);

        public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;

        public void SetFloat(int id, float value) => parameters[id] = value;

        public float GetFloat(string name) => GetFloat(StringToHash(name));

        public float GetFloat(int id) => Get(id, 0f);

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => PlayedState = stateName;

        private T Get<T>(int id, T fallback) => parameters.TryGetValue(id, out var value) && value is T typed ? typed : fallback;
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
