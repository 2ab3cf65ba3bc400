// Stand-in for UnityEngine.Animator (plain stand-in: remembers its parameters, triggers (read back with
// GetBool, as the engine does) and the last state it was told to play. Its controller's states are the
// scene's data: a state is entered by Play or, in the frame's animator step, when its trigger is set while
// its condition holds (the trigger is used up); its clip then plays for its length and sends each of its
// events, as the engine does, to the animator's object when the clip's time passes it. No poses, no blending).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> parameters = new();
        private AnimatorState playing;
        private float playedTime;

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

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            PlayedState = stateName;
            Enter(runtimeAnimatorController?.states.FirstOrDefault(s => s.name == stateName));
        }

        private void Enter(AnimatorState state)
        {
            if (state != null)
            {
                (playing, playedTime) = (state, 0f);
            }
        }

        private void Update()
        {
            var entered = runtimeAnimatorController?.states.FirstOrDefault(s => s.trigger != null && GetBool(s.trigger)
                && (s.condition == null || Equals(parameters.GetValueOrDefault(StringToHash(s.condition)), s.value)));
            if (entered != null)
            {
                parameters.Remove(StringToHash(entered.trigger));
                Enter(entered);
            }
            if (playing == null)
            {
                return;
            }
            var clip = playing.motion;
            var from = playedTime;
            playedTime += Time.deltaTime;
            var ended = playedTime >= clip.length;
            var due = clip.events.Where(e => e.time >= from && (ended || e.time < playedTime)).ToArray();
            if (ended)
            {
                playing = null;
            }
            foreach (var clipEvent in due)
            {
                foreach (var behaviour in GetComponents<MonoBehaviour>().Where(m => m.isActiveAndEnabled))
                {
                    FrameLoop.CallMessage(behaviour, clipEvent.functionName, clipEvent.stringParameter);
                }
            }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>
        /// The controller's states (the scene's data; the engine keeps them in the controller asset).
        /// </summary>
        public AnimatorState[] states { get; set; } = new AnimatorState[0];
    }

    /// <summary>
    /// A state of a controller: entered when its trigger is set while the condition parameter holds the value
    /// (no condition: the trigger alone), or by its name; plays its clip.
    /// </summary>
    public class AnimatorState
    {
        public string name;
        public string trigger;
        public string condition;
        public object value;
        public AnimationClip motion;
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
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
