using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Character.Abilities;
using Opsive.UltimateCharacterController.Character.Abilities;
using UnityEngine;

namespace Host
{
    public static partial class Data
    {
        /// <summary>
        /// The character abilities' tuning: freezing, stunning.
        /// </summary>
        public static IEnumerable<(string, object)> AbilityValues(Ability ability)
        {
            return ability switch
            {
                Freezing => new (string, object)[] { ("freezingTime", 4f), ("unfreezingTime", 2f), ("freezingDamage", 5f), ("frequencyDamage", 1f) },
                Stunning => new (string, object)[] { ("bonusTime", 0.5f) },
                _ => new (string, object)[0]
            };
        }

        /// <summary>
        /// The monsters' animations: the transformations and the stun's fall and rise, each clip ending
        /// with the event its ability waits for (through the character's AnimatorMonitor).
        /// </summary>
        public static RuntimeAnimatorController MonsterAnimations() => Clips(
            ("TransformationChange", "TransformationIndex", 1, 1.5f, "ExecuteEvent", "OnTransformationIntoMonsterComplete"),
            ("TransformationChange", "TransformationIndex", 2, 1.5f, "ExecuteEvent", "OnTransformationIntoHumanComplete"),
            ("StunningChange", "Stunning", true, 1f, "ExecuteEvent", "OnStunningFall"),
            ("StunningChange", "Stunning", false, 1f, "ExecuteEvent", "OnStunningComplete"));

        /// <summary>
        /// A controller whose states each play a clip of the given length that sends one event at its end.
        /// </summary>
        public static RuntimeAnimatorController Clips(params (string trigger, string condition, object value, float length, string function, string parameter)[] states) => new()
        {
            states = states.Select(s => new AnimatorState
            {
                name = s.parameter ?? s.function, trigger = s.trigger, condition = s.condition, value = s.value,
                motion = new AnimationClip { length = s.length, events = new[] { new AnimationEvent { time = s.length, functionName = s.function, stringParameter = s.parameter } } }
            }).ToArray()
        };
    }
}
