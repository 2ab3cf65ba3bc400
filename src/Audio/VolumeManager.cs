/*
 * Keeps three AudioMixer parameters in step with the user's sound, music and voice levels. Init
 * wraps the mixer and applies the saved levels once. While the component is enabled, each
 * volume-changed event re-reads the matching level from the settings instance and applies it,
 * ignoring the event payload. Every write goes through the MixerWrapper, so Init must run before
 * any event or direct SetVolume call, while the wrapper is still null.
 */
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.User.Settings.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;
using UnityEngine.Audio;

namespace ElteVan.Mimicry.Audio
{
    public class VolumeManager : MonoBehaviour
    {
        [SerializeField]
        private AudioMixer audioMixer;

        private MixerWrapper mixerWrapper;

        private readonly Subscriptions subscriptions = new Subscriptions();

        private SettingsManager SettingsManager => SettingsManager.Instance;

        /// <summary>
        /// One mixer parameter name per channel, each paired with its settings level both in Init
        /// and in the matching event handler.
        /// </summary>
        private const string SOUND_VOLUME = "SoundVolume";
        private const string MUSIC_VOLUME = "MusicVolume";
        private const string VOICE_VOLUME = "VoiceVolume";

        public void Init()
        {
            mixerWrapper = new MixerWrapper(audioMixer);

            SetVolume(SOUND_VOLUME, SettingsManager.SoundsLevel);
            SetVolume(MUSIC_VOLUME, SettingsManager.MusicLevel);
            SetVolume(VOICE_VOLUME, SettingsManager.VoiceLevel);
        }

        private void OnEnable()
        {
            subscriptions
                .Add(EventBus.Subscribe<SoundVolumeChanged>(OnSoundVolumeChanged))
                .Add(EventBus.Subscribe<MusicVolumeChanged>(OnMusicVolumeChanged))
                .Add(EventBus.Subscribe<VoiceVolumeChanged>(OnVoiceVolumeChanged));
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        /// <summary>
        /// Reads the current level rather than the event, so the mixer matches whatever
        /// SettingsManager holds at that moment.
        /// </summary>
        private void OnSoundVolumeChanged(SoundVolumeChanged args)
        {
            SetVolume(SOUND_VOLUME, SettingsManager.SoundsLevel);
        }

        private void OnMusicVolumeChanged(MusicVolumeChanged args)
        {
            SetVolume(MUSIC_VOLUME, SettingsManager.MusicLevel);
        }

        private void OnVoiceVolumeChanged(VoiceVolumeChanged args)
        {
            SetVolume(VOICE_VOLUME, SettingsManager.VoiceLevel);
        }

        /// <summary>
        /// Sets the sound channel without changing the saved SoundsLevel, so the next sound-volume
        /// event or Init puts the saved value back.
        /// </summary>
        public void SetSoundVolume(float volume)
        {
            SetVolume(SOUND_VOLUME, volume);
        }

        /// <summary>
        /// Accepts any parameter name and hands the value to MixerWrapper as given, leaving any
        /// conversion to the wrapper.
        /// </summary>
        public void SetVolume(string nameParam, float volume)
        {
            mixerWrapper.SetValue(nameParam, volume);
        }
    }
}
