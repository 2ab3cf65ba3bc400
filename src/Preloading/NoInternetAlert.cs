/*
 * Modal alert: Show puts the message into the text field and activates the object, and a retry
 * click hides it and raises onRetryButtonClicked for listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using TMPro;

namespace ElteVan.Mimicry.Preloading
{
	public class NoInternetAlert : MonoBehaviour
	{
		[SerializeField] private TMP_Text errorText;
		[SerializeField] private Button retryButton;

		public readonly UnityEvent onRetryButtonClicked = new();

		private readonly Subscriptions subscriptions = new();

		public void Show(string message)
		{
			errorText.text = message;
			gameObject.SetActive(true);
		}

		/// <summary>
		/// Deactivating first runs OnDisable, which clears the click subscription, so a listener
		/// that calls Show again re-subscribes exactly once in OnEnable.
		/// </summary>
		private void Hide()
		{
			gameObject.SetActive(false);
			onRetryButtonClicked.Invoke();
		}

		private void OnEnable()
		{
			subscriptions.Add(retryButton.onClick.Subscribe(Hide));
		}

		private void OnDisable()
		{
			subscriptions.UnsubscribeAll();
		}
	}
}
