/*
 * Drives the special offer entry button. It is shown with a countdown to the shared offer end time
 * only while offers exist, and it exposes its click as a subscription the caller disposes.
 */
using System;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.User.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.SpecialOffers
{
	public class SpecialOfferButton : MonoBehaviour
	{
		[SerializeField] private Timer  timer;
		[SerializeField] private Button button;

		private SettingsManager SettingsManager => SettingsManager.Instance;
		
		public void SetOffers(SpecialOffer[] offers)
		{
			// The timer is stopped on every call, so an empty offer list also leaves it stopped
			// while the button is hidden.
			timer.StopTimer();
			
			if (offers.Length > 0)
			{
				gameObject.SetActive(true);

				var timeLeft = SettingsManager.OfferEndTime - DateTime.Now;
				timer.StartTimer(timeLeft, TimerFormat.ChestTimer);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// The returned subscription is the caller's to release.
		/// </summary>
		public ISubscription OnClick(Action handler)
		{
			return button.onClick.Subscribe(handler);
		}
	}
}
