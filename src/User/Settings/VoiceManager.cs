/*
 * Applies voice settings to the Photon Voice primary recorder and manages which characters the
 * local client hears. While enabled, it listens for microphone-setting events and for newly added
 * characters. UpdateMicrophone combines the remote-config voice block with the user's microphone
 * type and sensitivity. Muting others is tracked in a set of character ids, plus a flag that
 * applies to characters added later; both are reset on joining a room. Local transmission is
 * switched off while the app is paused, or when the local player is muted, dead or escaped.
 */
using System.Collections.Generic;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Spawn.Events;
using ElteVan.Mimicry.User.Settings.Events;
using Photon.Pun;
using Photon.Realtime;
using Photon.Voice.PUN;
using Photon.Voice.Unity;

using ExitGames.Client.Photon;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.User.RemoteConfig;

namespace ElteVan.Mimicry.User.Settings
{
	public class VoiceManager : MonoBehaviourPunCallbacks
	{
		private readonly Logger logger = Logger.Create<VoiceManager>(LogLevel.Trace);

		private readonly Subscriptions subscriptions = new Subscriptions();

		private readonly HashSet<string> mutedPlayers = new HashSet<string>();

		private bool isNewPlayersMuted;

		private static SettingsManager SettingsManager => SettingsManager.Instance;

		/// <summary>
		/// Applies the current configuration once; the subscriptions only react to changes made
		/// afterwards.
		/// </summary>
		public void Init()
		{
			UpdateMicrophone();
		}

		void OnApplicationPause(bool pauseStatus)
		{
			// Pausing forces transmission off. On resume it comes back only if RequiresMutePlayer
			// is false, and outside a room nothing changes.
			if(PhotonNetwork.InRoom) { 
				SetMutedMySelf(pauseStatus || RequiresMutePlayer(PhotonNetwork.LocalPlayer));
			}
		}

		public override void OnEnable()
		{
			base.OnEnable();

			subscriptions
				.Add(EventBus.Subscribe<MicrophoneChanged>(UpdateMicrophone))
				.Add(EventBus.Subscribe<MicrophoneSensitivityChanged>(UpdateMicrophone))
				.Add(EventBus.Subscribe<CharacterAdded>(OnCharacterAdded));
		}

		private void UpdateMicrophone()
		{
			VoiceConfig voice = RemoteConfigManager.Instance.CurrentConfig.voice;
			WebRTCSettings webRtc = voice.webRTC;

			bool androidHW = voice.androidHW;

			var voiceConnection = (VoiceConnection)PunVoiceClient.Instance;
			Recorder recorder = voiceConnection.PrimaryRecorder;

			WebRtcAudioDsp voiceFilters = recorder.GetComponent<WebRtcAudioDsp>();
			// Bypass is true only on Android, with the Photon mic type and androidHW set in remote
			// config. Choosing another mic type on Android leaves the WebRTC filters active.
			var bypass = UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android 
				&& SettingsManager.Microphone == Recorder.MicType.Photon 
				&& androidHW;

			voiceFilters.enabled = webRtc.enabled;

			voiceFilters.Bypass = bypass;
			voiceFilters.AEC = webRtc.aec;
			voiceFilters.AecHighPass = webRtc.aecHighPass;
			voiceFilters.ReverseStreamDelayMs = webRtc.aecDelay;
			voiceFilters.AGC = webRtc.agc;
			voiceFilters.AgcCompressionGain = webRtc.agcGain;
			voiceFilters.AgcTargetLevel = webRtc.agcLevel;
			voiceFilters.HighPass = webRtc.highPass;
			voiceFilters.NoiseSuppression = webRtc.ns;
			voiceFilters.VAD = webRtc.vad;

			recorder.StopRecordingWhenPaused = voice.pausing;
			// The same androidHW flag switches on the device's native echo cancellation, noise
			// suppression and gain control.
			recorder.SetAndroidNativeMicrophoneSettings(
				aec: androidHW,
				noiseSuppression: androidHW,
				automaticGainControl: androidHW);

			// Voice detection is on only when the filters are bypassed and the config's vd flag is
			// set; the threshold comes from the user's sensitivity.
			recorder.VoiceDetection = bypass && voice.vd;
			recorder.VoiceDetectionThreshold = SettingsManager.MicrophoneSensitivity;

			recorder.MicrophoneType = SettingsManager.Microphone;
			// Reports the microphone type as an analytics user property every time the setup is
			// reapplied.
			EventBus.Dispatch(new UserProperty("microphone", SettingsManager.Microphone));
		}

		public override void OnJoinedRoom()
		{
			logger.Trace(nameof(OnJoinedRoom));
			// Clears the mute set and the mute-new flag, so mutes from a previous room do not
			// carry over.
			isNewPlayersMuted = false;
			mutedPlayers.Clear();
		}

		private void OnCharacterAdded(CharacterAdded e)
		{
			// Bots are returned early, so a character added as a bot is neither added to nor
			// removed from the mute set here.
			if(e.character.IsBot) {
				return;
			}
			SpawnedCharacter spawnedCharacter = e.character;
			logger.Trace(nameof(OnCharacterAdded), spawnedCharacter.NickName, isNewPlayersMuted ? "muted" : "normal");
			SetMuted(spawnedCharacter, isNewPlayersMuted);
		}

		public override void OnPlayerPropertiesUpdate(Player player, Hashtable props)
		{
			// Reacts only when the local player's own voice-related properties change; other
			// players' updates are ignored.
			if(player.IsLocal && props.HasVoiceRelatedChanges()) {
				logger.Trace(nameof(OnPlayerPropertiesUpdate), "HasVoiceRelatedChanges");
				SetMutedMySelf(RequiresMutePlayer(player));
			}
		}

		private bool RequiresMutePlayer(Player player) {
			return player.IsMuted()
				|| player.IsDead()
				|| player.IsGateEscaped()
				|| player.IsHatchEscaped();
		}

		public void ToggleMuted(SpawnedCharacter character)
		{
			bool isMuted = IsMuted(character);
			SetMuted(character, !isMuted);
		}

		public bool IsMuted(SpawnedCharacter character)
		{
			return mutedPlayers.Contains(character.Id);
		}

		/// <summary>
		/// Mutes or unmutes the characters active now, then stores the flag so that
		/// OnCharacterAdded applies the same state to later arrivals.
		/// </summary>
		public void SetAllMuted(bool value)
		{
			foreach(SpawnedCharacter character in SpawnManager.Instance.GetActiveCharacters()) {
				SetMuted(character, value);
			}
			isNewPlayersMuted = value;
		}

		private void SetMuted(SpawnedCharacter character, bool value)
		{
			logger.Trace(nameof(SetMuted), character.NickName, value);
			if(value) {
				mutedPlayers.Add(character.Id);
			} else {
				mutedPlayers.Remove(character.Id);
			}

			// Every character's id is recorded in the set, but only a player character's
			// AudioSource is actually silenced.
			if(character.IsPlayer) {
				character.AudioSource.mute = value;
			}
		}

		private void SetMutedMySelf(bool value)
		{
			logger.Trace(nameof(SetMutedMySelf), value);
			// Muting oneself stops sending voice; it does not touch local playback of others.
			PunVoiceClient.Instance.PrimaryRecorder.TransmitEnabled = !value;
		}

		public override void OnDisable()
		{
			base.OnDisable();
			// Drops the EventBus subscriptions made in OnEnable, so a disabled manager no longer
			// reacts to settings or spawn events.
			subscriptions.UnsubscribeAll();
		}
	}
}
