/*
 * Sends a SoundRequested event with the configured Sound whenever the object's UI Button is
 * clicked or, failing that, its TouchButton is pressed down.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using Rewired.ComponentControls;

using ElteVan.Mimicry.Audio.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.Audio
{
	public class SoundOnClick : MonoBehaviour
	{
		private readonly Subscriptions subscriptions = new Subscriptions();

		[SerializeField]
		private Sound sound;

		private void OnEnable()
		{
			// Only one control is hooked, and a Button takes precedence; with neither component,
			// no sound is ever requested.
			if (TryGetComponent<Button>(out var button))
			{
				subscriptions.Add(button.onClick.Subscribe(OnClick));
			}
			else if(TryGetComponent<TouchButton>(out var touchButton))
            {
				subscriptions.Add(touchButton.OnButtonDown(OnClick));
			}
		}

		private void OnClick()
		{
			EventBus.Dispatch(new SoundRequested(sound));
		}

		private void OnDisable()
		{
			// Releases the click hook so a disabled object stays silent.
			subscriptions.UnsubscribeAll();
		}
	}
}
