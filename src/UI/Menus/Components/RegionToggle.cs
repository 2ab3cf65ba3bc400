/*
 * One selectable region row. The owning menu calls Init to bind the Toggle and hide the row,
 * SetRegionPing to fill it and make it visible, and SetSelected to switch it on. Turning on raises
 * onRegionSelected with the serialized code; turning off raises nothing.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components
{
	[RequireComponent(typeof(Toggle))]
	public class RegionToggle : MonoBehaviour
	{
		/// <summary>
		/// Starts with an empty handler, so raising it needs no null check.
		/// </summary>
		public event Action<string> onRegionSelected = _ => {};
		
		public string RegionCode => regionCode;
		
		[SerializeField] private string regionCode;
		[SerializeField] private Image pingImage;
		[SerializeField] private TMP_Text pingText;
		
		private Toggle toggle;
		private ISubscription toggleSubscription;

		public void Init()
		{
			toggle = GetComponent<Toggle>();
			
			toggleSubscription = toggle.onValueChanged.Subscribe(OnToggleValueChanged);
			
			gameObject.SetActive(false);
		}

		/// <summary>
		/// A ping of 45 displays "45 ms", and the row becomes visible.
		/// </summary>
		public void SetRegionPing(int ping, Sprite pingSprite)
		{
			pingText.text = $"{ping} ms";
			pingImage.sprite = pingSprite;
			gameObject.SetActive(true);
		}

		public void SetSelected()
		{
			toggle.isOn = true;
		}
		
		private void OnToggleValueChanged(bool selected)
		{
			if (selected)
				onRegionSelected(regionCode);
		}

		private void OnDestroy()
		{
			toggleSubscription.Unsubscribe();
		}
	}
}
