/*
 * Plays background music on one AudioSource and switches between a default track and a chase track
 * in response to bus events. Awake caches the source and its starting volume, then subscribes to
 * three events. A chase event plays the chase track without fading. A local player's death or a
 * finished round goes back to the default track. Every switch goes through PlayTrack, which
 * cancels any running transition and starts a coroutine. That coroutine can fade out, swap the
 * clip, fade back in, and for a non-looping track wait for it to end before returning to the
 * default track.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Audio;

using ElteVan.Mimicry.Audio.Events;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Phases.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;

namespace ElteVan.Mimicry.Audio
{
	/// <summary>
	/// Bundles a clip with its mixer group and loop flag; FillAudioSource copies all three onto the
	/// source.
	/// </summary>
	[System.Serializable]
	public class MusicTrack
    {
		public AudioClip clip;
		public AudioMixerGroup output;
		public bool loop;
	}

	[RequireComponent(typeof(AudioSource))]
	public class MusicManager : SceneSingleton<MusicManager>
	{
		private readonly Subscriptions subscriptions = new Subscriptions();

		[SerializeField]
		private MusicTrack defaultTrack;
		[SerializeField]
		private MusicTrack chaseTrack;
		[SerializeField]
		private float fadeInTime;
		[SerializeField]
		private float fadeOutTime;

		private AudioSource audioSource;
		/// <summary>
		/// The source's volume as set at Awake; fades run between zero and this level, and
		/// FillAudioSource restores it.
		/// </summary>
		private float defaultVolume;

		private void Awake()
		{
			audioSource = GetComponent<AudioSource>();
			defaultVolume = audioSource.volume;

			subscriptions
				.Add(EventBus.Subscribe((ChaseMusicStarted e) => { PlayTrack(chaseTrack, false); }))
				.Add(EventBus.Subscribe((CharacterDead e) => { OnCharacterDead(e.character); }))
				.Add(EventBus.Subscribe<RoundFinished>(OnRoundFinished));
		}

		private void PlayTrack(MusicTrack track, bool useFade = true)
		{
			// Asking for the clip already assigned does nothing, so repeated events neither
			// restart nor refade the current track.
			if (audioSource.clip == track.clip)
				return;

			// Cancelling earlier routines keeps two fades from driving the volume at once and
			// drops any pending return to the default track.
			StopAllCoroutines();
			StartCoroutine(PlayTrackRoutine(track, useFade));
		}

		private IEnumerator PlayTrackRoutine(MusicTrack track, bool useFade)
        {
            if (useFade)
            {
				yield return PlayFadeEffect(defaultVolume, 0, fadeOutTime);
			}

			FillAudioSource(track);
			audioSource.Play();

			if (useFade)
			{
				yield return PlayFadeEffect(0, defaultVolume, fadeInTime);
			}

			// A looping track keeps playing until the next switch, so the routine ends here.
			if (track.loop)
            {
				yield break;
			}

			yield return new WaitWhile(() => audioSource.isPlaying);

			// The default track follows using this switch's fade choice, so after the chase track
			// it starts without a fade.
			PlayTrack(defaultTrack, useFade);
		}

		private void FillAudioSource(MusicTrack track)
		{
			audioSource.clip = track.clip;
			audioSource.outputAudioMixerGroup = track.output;
			audioSource.loop = track.loop;
			audioSource.volume = defaultVolume;
		}

		/// <summary>
		/// Lerps volume over fadeTime. For example, from 1 to 0 over 2 seconds gives 0.75 after 0.5
		/// seconds. A fadeTime of 0 skips the loop and jumps to the end volume.
		/// </summary>
		private IEnumerator PlayFadeEffect(float startVolume, float endVolume, float fadeTime)
        {
			audioSource.volume = startVolume;
			float counter = 0f;

			while (counter < fadeTime)
			{
				counter += Time.deltaTime;
				audioSource.volume = Mathf.Lerp(startVolume, endVolume, counter / fadeTime);
				yield return null;
			}

			audioSource.volume = endVolume;
		}

		private void OnCharacterDead(SpawnedCharacter character)
		{
			if(character.IsLocalPlayer)
            {
				PlayTrack(defaultTrack);
			}
		}

		private void OnRoundFinished()
        {
			PlayTrack(defaultTrack);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Drops the bus handlers so a destroyed manager is not called by later events.
			subscriptions.UnsubscribeAll();
		}
	}
}
