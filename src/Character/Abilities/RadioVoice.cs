/*
 * Routes a character's voice through a radio mixer group while active. Starting makes the speaker
 * non-spatial and switches its mixer group. Stopping makes it fully spatial and restores the mixer
 * group captured in Awake. For the local player each change also dispatches RadioStateChanged so
 * other listeners can react.
 */
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using Opsive.UltimateCharacterController.Character.Abilities;
using UnityEngine;
using UnityEngine.Audio;

namespace ElteVan.Mimicry.Character.Abilities
{
    [DefaultStartType(AbilityStartType.Manual)]
    [DefaultStopType(AbilityStopType.Manual)]
    public class RadioVoice : Ability
    {
        [SerializeField] private AudioSource speaker;
        [SerializeField] private AudioMixerGroup radioMixerGroup;

        private SpawnedCharacter character;
        private AudioMixerGroup defaultMixerGroup;

        private SpawnedCharacter Character => character ??= SceneSingleton<SpawnManager>.Instance.GetCharacter(m_GameObject);

        public override bool IsConcurrent => true;

        public override void Awake()
        {
            base.Awake();

            // Captured once, before the ability can run, so stopping can restore the speaker's
            // original routing.
            defaultMixerGroup = speaker.outputAudioMixerGroup;
        }

        protected override void AbilityStarted()
        {
            base.AbilityStarted();

            // A spatial blend of 0 makes the voice heard at the same level regardless of distance,
            // unlike the fully 3D value of 1 set on stop.
            speaker.spatialBlend = 0.0f;
            speaker.outputAudioMixerGroup = radioMixerGroup;

            if (Character.IsLocalPlayer)
            {
                EventBus.Dispatch(new RadioStateChanged(true));
            }
        }

        protected override void AbilityStopped(bool force)
        {
            base.AbilityStopped(force);

            speaker.spatialBlend = 1.0f;
            speaker.outputAudioMixerGroup = defaultMixerGroup;

            if (Character.IsLocalPlayer)
            {
                EventBus.Dispatch(new RadioStateChanged(false));
            }
        }
    }
}
