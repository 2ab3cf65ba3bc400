/*
 * Plays sound effects on demand. While enabled, it listens for SoundRequested events on the bus
 * and plays the clip from the first SoundInfo entry whose Sound matches.
 */
using System;

using UnityEngine;

using ElteVan.Mimicry.Audio.Events;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;

namespace ElteVan.Mimicry.Audio
{
	[System.Serializable]
	public class SoundInfo
    {
		public Sound sound;
		public AudioClip clip;
    }

	[RequireComponent(typeof(AudioSource))]
	public class SoundManager : MonoBehaviour
	{
		private readonly Subscriptions subscriptions = new Subscriptions();

		[SerializeField]
		private SoundInfo[] sounds;

		AudioSource audioSource;

		private void OnEnable()
		{
			audioSource = GetComponent<AudioSource>();

			subscriptions
			.Add(EventBus.Subscribe<SoundRequested>(OnSoundRequested));
		}

		private void OnSoundRequested(SoundRequested args)
		{
			// A Sound with no entry plays nothing. Playing replaces whatever this single source
			// was playing.
			if (sounds.TryGetFirst(source => source.sound == args.sound, out SoundInfo soundInfo))
			{
				audioSource.clip = soundInfo.clip;
				audioSource.Play();
			}
		}

		private void OnDisable()
		{
			// The subscription lasts one enable cycle; disabling removes it, and OnEnable adds it
			// again.
			subscriptions.UnsubscribeAll();
		}
	}
}
